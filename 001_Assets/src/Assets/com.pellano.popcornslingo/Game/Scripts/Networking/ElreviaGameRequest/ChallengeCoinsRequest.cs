/*
 * Awards coins within a challenge, sending the challenge id, the level token string, the amount
 * and the award type name along with the sequence number.
 */
using System;
using System.Collections.Generic;

public class ChallengeCoinsRequest : AbstractElreviaGameRequest
{
    public int ChallengeId { get; protected set; }
    public int CoinAmount { get; private set; }
    public CoinAwardType AwardType { get; private set; }
    public LevelToken LevelToken { get; private set; }

    /// <summary>
    /// levelToken must not be null, because GetFormData reads its Token each time the payload is
    /// built.
    /// </summary>
    public ChallengeCoinsRequest(LevelToken levelToken, int challengeId, CoinAwardType awardType, int coinAmount, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) :
        base(successCallback, failCallback)
    {
        path = "elrevia/game/service/challenge/coins.json";
        IsDisposable = false;
        ChallengeId = challengeId;
        AwardType = awardType;
        CoinAmount = coinAmount;
        LevelToken = levelToken;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_COINS;
    }


    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        // Indexer assignment overwrites existing keys instead of throwing. Token is read here at
        // build time rather than at construction.
        formData["challengeId"] = ChallengeId;
        formData["token"] = LevelToken.Token;

        formData["amount"] = CoinAmount;
        formData["awardType"] = AwardType.ToString();

        return formData;
    }
}
