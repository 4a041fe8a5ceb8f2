using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelLeaderboardRequest : AbstractSlingoGameRequest
{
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


    public int platform { set { _platform = value; } }
    public List<string> levelIds { set { _levelIds = value; } }
    public List<string> friendIds { set { _friendIds = value; } }

    public LevelLeaderboardRequest(Action<AbstractSlingoGameRequest, Dictionary<string, object>> successCallback, Action<AbstractSlingoGameRequest> failCallback) : base(successCallback, failCallback)
    {
        path = "slingo/game/service/level-leaderboard.json";
    }

    public override SlingoRequestType GetRequestType()
    {
        return SlingoRequestType.LEADERBOARD;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData.Add(Keys.mapId.ToString(), mapId);
        formData.Add(Keys.platform.ToString(), _platform);
        formData.Add(Keys.levelIds.ToString(), _levelIds);
        formData.Add(Keys.friendIds.ToString(), _friendIds);
        return formData;
    }

    public override Dictionary<string,object> GetRequestOperation()
    {
        return null;
    }
}
