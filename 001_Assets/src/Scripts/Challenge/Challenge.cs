/*
 * Holds one challenge's server data and refreshes it in place. UpdateFrom copies every field but
 * Id from a newer Challenge, so an object already handed out keeps its identity while its time
 * window, reward, level and leaderboard change.
 */
using System.Collections.Generic;
using com.pellano.slingo.data;

namespace com.pellano.challenge
{
  /// <summary>
  /// A "chars" challenge as the server describes it: its level, its time window (ms), its prize and its leaderboard.
  /// </summary>
  public class Challenge
  {
    public enum RewardType
    {
      COINS,
      HEARTS,
      RINGOS
    }

    public Challenge(int id, long startDateMS, long endDateMS, long endOfTallyResultsMS, RewardType type, int rewardAmount,
                     LevelData level, List<ChallengeLeaderboardPlayer> leaderboard)
    {
      Id = id;
      StartDateMS = startDateMS;
      EndDateMS = endDateMS;
      EndOfTallyResultsMS = endOfTallyResultsMS;
      Type = type;
      RewardAmount = rewardAmount;
      Level = level;
      Leaderboard = leaderboard;
    }

    public int Id { get; private set; }
    public long StartDateMS { get; private set; }
    public long EndDateMS { get; private set; }
    public long EndOfTallyResultsMS { get; private set; }
    public RewardType Type { get; private set; }
    public int RewardAmount { get; private set; }
    public LevelData Level { get; private set; }
    public List<ChallengeLeaderboardPlayer> Leaderboard { get; private set; }

    /// <summary>
    /// Id is not copied, so this instance keeps its own Id even if challenge carries another. The
    /// leaderboard goes through UpdateLeaderboard, so both paths replace the list the same way.
    /// </summary>
    public void UpdateFrom(Challenge challenge)
    {
      StartDateMS = challenge.StartDateMS;
      EndDateMS = challenge.EndDateMS;
      EndOfTallyResultsMS = challenge.EndOfTallyResultsMS;
      Type = challenge.Type;
      RewardAmount = challenge.RewardAmount;
      Level = challenge.Level;
      UpdateLeaderboard(challenge.Leaderboard);
    }

    public void UpdateLeaderboard(List<ChallengeLeaderboardPlayer> leaderboard)
    {
      // The list reference is replaced, not merged. Holders of the old list keep the old rows, and
      // later edits to the passed list show here.
      Leaderboard = leaderboard;
    }
  }
}
