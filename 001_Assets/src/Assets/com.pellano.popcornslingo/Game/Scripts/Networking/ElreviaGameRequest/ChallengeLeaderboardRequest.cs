/*
 * Fetches a challenge leaderboard. A limit is sent only when the second constructor supplied one.
 */
using System;
using System.Collections.Generic;

public class ChallengeLeaderboardRequest : AbstractElreviaGameRequest
{
    public int ChallengeId { get; protected set; }
    /// <summary>
    /// Null means the payload gets no limit key.
    /// </summary>
    private int? limit = null;

    public ChallengeLeaderboardRequest( int challengeId, Action< AbstractElreviaGameRequest, Dictionary<string, object> > successCallback, Action< AbstractElreviaGameRequest > failCallback ) :
        base( successCallback, failCallback )
    {
        this.ChallengeId = challengeId;
        path = "elrevia/game/service/challenge/leaderboard.json";
        IsDisposableAfterRetry = true;
    }

    /// <summary>
    /// Chains to the first constructor, which sets the path and flags before limit is stored.
    /// </summary>
    public ChallengeLeaderboardRequest( int challengeId, int limit, Action< AbstractElreviaGameRequest, Dictionary<string, object> > successCallback, Action< AbstractElreviaGameRequest > failCallback ) :
        this( challengeId, successCallback, failCallback )
    {
        this.limit = limit;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_LEADERBOARD;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData["challengeId"] = ChallengeId;
        // Example: a limit of 10 gives {challengeId, limit: 10}, while the first constructor sends
        // challengeId alone.
        if( limit.HasValue )
        {
            formData [ "limit" ] = limit.Value;
        }
        return formData;
    }
    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
