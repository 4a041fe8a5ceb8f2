/*
 * Holds the server's record of one level for the player and converts it to and from a string-keyed
 * dictionary. The dictionary constructor first runs the default one, then overwrites only the
 * fields whose keys are present. ToDictionary writes all six fields back under the same keys.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The server's record of one level for the player: locked or not, best stars and score, plays, last play time (ms).
/// </summary>
public class ServerLevelData
{
    public string id;
    public bool locked = true;
    public int maxStars;
    public int maxScore;
    public int playCount;
    public double lastPlayed;

    public ServerLevelData()
    {
        id = string.Empty;
    }

    /// <summary>
    /// Any missing key keeps its default: locked stays true, id stays empty and the numbers stay 0.
    /// A present value that Convert cannot turn into the field's type throws.
    /// </summary>
    public ServerLevelData(Dictionary<string, object> data) : this()
    {
        if (data.ContainsKey("id")) id = data["id"].ToString();
        if (data.ContainsKey("locked")) locked = Convert.ToBoolean(data["locked"]);
        if (data.ContainsKey("maxStars")) maxStars = Convert.ToInt32(data["maxStars"]);
        if (data.ContainsKey("maxScore")) maxScore = Convert.ToInt32(data["maxScore"]);
        if (data.ContainsKey("playCount")) playCount = Convert.ToInt32(data["playCount"]);
        if (data.ContainsKey("lastPlayed")) lastPlayed = Convert.ToDouble(data["lastPlayed"]);
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("id", id);
        data.Add("locked", locked);
        data.Add("maxStars", maxStars);
        data.Add("maxScore", maxScore);
        data.Add("playCount", playCount);
        data.Add("lastPlayed", lastPlayed);
        return data;
    }
}
