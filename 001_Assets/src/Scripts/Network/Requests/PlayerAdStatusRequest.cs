/*
 * Calls the player ad status endpoint with no fields of its own: GetFormData returns the incoming
 * form untouched and GetRequestOperation returns null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Request player status when displaying ads  
/// </summary>
public class PlayerAdStatusRequest : AbstractElreviaGameRequest
{
    /// <summary>
    /// Only the path differs from the base request; the callbacks pass straight to the base
    /// constructor.
    /// </summary>
    public PlayerAdStatusRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) 
        : base(successCallback, failCallback)
    {
        path = "slingo/game/service/ads/player-ad-status.json";
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.PLAYER_AD_STATUS;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        return formData;
    }

    public override Dictionary<string,object> GetRequestOperation()
    {
        return null;
    }
}
