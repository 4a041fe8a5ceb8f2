/*
 * Sends the inherited mapId, together with the platform, level ids and friend ids set through
 * write-only properties, to the level leaderboard endpoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelLeaderboardRequest : AbstractElreviaGameRequest
{
    /// <summary>
    /// Form keys are the member names produced by ToString, so renaming a member changes the key
    /// sent to the server.
    /// </summary>
    private enum Keys
    {
        platform,
        mapId,
        levelIds,
        friendIds
    }

    private int _platform;
    private List<string> _levelIds;
    private List<string> _friendIds;


    /// <summary>
    /// Setter-only, so values flow one way into the private fields that GetFormData reads.
    /// </summary>
    public int platform { set { _platform = value; } }
    public List<string> levelIds { set { _levelIds = value; } }
    public List<string> friendIds { set { _friendIds = value; } }

    public LevelLeaderboardRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        path = "slingo/game/service/level-leaderboard.json";
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.LEADERBOARD;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData.Add(Keys.mapId.ToString(), mapId);
        formData.Add(Keys.platform.ToString(), _platform);
        // Lists left unset are added as null values rather than omitted.
        formData.Add(Keys.levelIds.ToString(), _levelIds);
        formData.Add(Keys.friendIds.ToString(), _friendIds);
        return formData;
    }

    public override Dictionary<string,object> GetRequestOperation()
    {
        return null;
    }
}
