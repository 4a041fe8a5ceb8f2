/*
 * Asks for the active challenge, posting only the sequence number and giving no operation
 * dictionary.
 */
using System;
using System.Collections.Generic;

public class ChallengeActiveRequest : AbstractElreviaGameRequest
{
    public ChallengeActiveRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) :
        base(successCallback, failCallback)
    {
        path = "elrevia/game/service/challenge/active.json";
        IsDisposableAfterRetry = true;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_ACTIVE;
    }

    /// <summary>
    /// Returns the form unchanged, so levelId and mapId are not sent.
    /// </summary>
    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        return formData;
    }
    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
