/*
 * Event with no payload: it carries no leaderboard data, only its
 * CHARS_CHALLENGE_LEADERBOARDS_CHANGED type.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeLeaderboardsChangedEvent : BaseEvent
    {
        public CharsChallengeLeaderboardsChangedEvent()
        {
            type = SlingoEventType.CHARS_CHALLENGE_LEADERBOARDS_CHANGED;
        }
    }
}
