/*
 * Requests the result of one challenge, sending its id with the sequence number and giving no
 * operation dictionary.
 */
using System;
using System.Collections.Generic;

public class ChallengeResultRequest : AbstractElreviaGameRequest
{
    private int challengeId;

    public ChallengeResultRequest ( int challengeId, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
        base( successCallback, failCallback )
    {
		path = "elrevia/game/service/challenge/result.json";
        this.challengeId = challengeId;
        IsDisposableAfterRetry = true;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_RESULT;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {      
        // Indexer assignment replaces any existing key. levelId and mapId are not sent.
        formData["challengeId"] = challengeId;
        return formData;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
