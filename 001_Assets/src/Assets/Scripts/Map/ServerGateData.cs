using System;
using System.Collections.Generic;

/// <summary>
/// The server's record of one gate for the player: its map, locked or not, when it was unlocked and by whom (metaData).
/// </summary>
public class ServerGateData
{
    public string id;
    public int mapId;
    public bool locked = true;
    public double unlockDate;
    public List<object> metaData;

    public ServerGateData()
    {
        id = string.Empty;
        metaData = new List<object>();
    }

    /// <summary>
    /// Missing keys keep the defaults: an empty id, mapId 0, locked true and an empty metaData. A
    /// metaData value that is not a List&lt;object&gt; becomes null. Convert throws on non-numeric
    /// strings.
    /// </summary>
    public ServerGateData(Dictionary<string, object> data) : this()
    {
        if (data.ContainsKey("id")) id = data["id"].ToString();
        if (data.ContainsKey("mapId")) mapId = Convert.ToInt32(data["mapId"]);
        if (data.ContainsKey("locked")) locked = Convert.ToBoolean(data["locked"]);
        if (data.ContainsKey("unlockDate")) unlockDate = Convert.ToDouble(data["unlockDate"]);
        if (data.ContainsKey("metaData")) metaData = data["metaData"] as List<object>;
    }

    /// <summary>
    /// Writes every field under the same keys the constructor reads.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("id", id);
        data.Add("mapId", mapId);
        data.Add("locked", locked);
        data.Add("unlockDate", unlockDate);
        data.Add("metaData", metaData);
        return data;
    }
}
