/*
 * Claims a challenge reward by sending challengeId with the sequence number; GetRequestOperation
 * returns null.
 */
using System;
using System.Collections.Generic;

public class ChallengeClaimRewardRequest : AbstractElreviaGameRequest
{
    public string challengeId;
    /// <summary>
    /// Stored for the caller to read; it is not put into the payload.
    /// </summary>
    public string BISource { get; private set; }

    public ChallengeClaimRewardRequest(string challengeId, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback, string biSource="") :
        base(successCallback, failCallback)
    {
        path = "elrevia/game/service/challenge/claim.json";
        
        BISource = biSource;
        
        this.challengeId = challengeId;
    }

	public override ElreviaRequestType GetRequestType ()
	{
		return ElreviaRequestType.CHALLENGE_CLAIM_REWARD;
	}

	protected override Dictionary<string, object> GetFormData (Dictionary<string, object> formData)
	{
		// Add throws if challengeId is already present. levelId and mapId are not sent.
		formData.Add("challengeId", challengeId);
		return formData;
	}
	
	public override Dictionary <string, object> GetRequestOperation()
	{
        return null;
	}
}
