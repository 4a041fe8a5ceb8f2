/*
 * Asks the level config endpoint for one of three scopes, chosen by which constructor was used: a
 * range of levels, a single level, or the whole map. Every constructor sets the same path and
 * IsDisposableAfterRetry, and GetFormData decides the scope from the stored numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Request to fetch level configuration.
/// </summary>
public class LevelConfigRequest : AbstractElreviaGameRequest
{
    public int mapNumber;
    private int level;
    private int min;
    private int max;

    public LevelConfigRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        IsDisposableAfterRetry = true;
        path = "slingo/game/service/config/levels.json";
    }
    
    public LevelConfigRequest(int level, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        IsDisposableAfterRetry = true;
        path = "slingo/game/service/config/levels.json";
        this.level = level;
    }

    public LevelConfigRequest(int min, int max, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        IsDisposableAfterRetry = true;
        path = "slingo/game/service/config/levels.json";
        this.min = min;
        this.max = max;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.LEVEL_CONFIG;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        // Zero means unset, so the order of checks matters: a range needs both bounds non-zero,
        // then a single level, else the inherited mapId. For example, new LevelConfigRequest(0, 5,
        // ...) has min 0, skips the range, finds level 0 as well, and sends only mapId; a range
        // starting at level 0 cannot be requested.
        if (min != 0 && max != 0)
        {
            formData.Add("min", min);
            formData.Add("max", max);
        }
        else if(level != 0)
        {
            formData.Add("level", level);
        }
        else
        {
            formData.Add("mapId", mapId);
        }
        return formData;
    }
}
