using UnityEngine;

namespace com.pellano.challenge
{
  /// <summary>
  /// One row of a challenge leaderboard; name and picture come from Facebook when the player is a friend.
  /// </summary>
  public class ChallengeLeaderboardPlayer
  {
    public long PlayerId { get; set; }
    public string FacebookId { get; set; }
    public string DisplayName { get; set; }
    public Texture DisplayImage { get; set; }
    public long Score { get; set; }
  }
}
