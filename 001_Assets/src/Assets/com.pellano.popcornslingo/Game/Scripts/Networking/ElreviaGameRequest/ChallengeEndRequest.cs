/*
 * Reports the end of a challenge. The constructor ends the level token. The payload carries the
 * challenge id, the score and the token, plus a currencyEarned map that holds only the currencies
 * with nonzero amounts.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.player;

using CH = com.pellano.challenge;

public class ChallengeEndRequest : AbstractElreviaGameRequest
{
    public int ChallengeId { get; protected set; }
    public Player Player{ get; protected set; }
    public LevelToken LevelToken { get; set; }
    private CH.ChallengeScoreResults scoreResults;
    /// <summary>
    /// Calls End on the token during construction, before anything is sent; levelToken must not be
    /// null.
    /// </summary>
    public ChallengeEndRequest( LevelToken levelToken, Player player, int challengeId, CH.ChallengeScoreResults scoreResults, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback )
        : base( successCallback, failCallback )
    {
        path = "elrevia/game/service/challenge/end.json";
        IsDisposableAfterRetry = true;
        this.scoreResults = scoreResults;
        ChallengeId = challengeId;
        Player = player;
        LevelToken = levelToken;
        LevelToken.End();
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_END;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData["challengeId"] = ChallengeId;
        // scoreResults must not be null here.
        formData["score"] = scoreResults.Score;
        formData["token"] = LevelToken.Token;

        // Spinners are sent under PREMIUM_GOLD. Example: 50 coins with every other amount 0 gives
        // currencyEarned {COINS: 50}. If all amounts are 0, the key is left out entirely.
        Dictionary<string, object> currencyEarned = new Dictionary<string, object>();
        if( scoreResults.CoinsEarned != 0 )
        {
            currencyEarned[ "COINS" ] = scoreResults.CoinsEarned;
        }
        if( scoreResults.HeartsEarned != 0 )
        {
            currencyEarned[ "HEARTS" ] = scoreResults.HeartsEarned;
        }
        if( scoreResults.SpinnersEarned != 0 )
        {
            currencyEarned[ "PREMIUM_GOLD" ] = scoreResults.SpinnersEarned;
        }
        if( scoreResults.RingosEarned != 0 )
        {
            currencyEarned[ "RINGOS" ] = scoreResults.RingosEarned;
        }        
        if( currencyEarned.Count > 0 )
        {
            formData[ "currencyEarned" ] = currencyEarned;
        }

        return formData;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
