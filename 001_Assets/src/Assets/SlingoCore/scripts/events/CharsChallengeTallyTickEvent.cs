/*
 * Event tagged CHARS_CHALLENGE_TALLY_TICK that carries the seconds remaining as a long, stored as
 * given with no range check.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeTallyTickEvent : BaseEvent
    {
        public long secondsRemaining;

        public CharsChallengeTallyTickEvent(long secondsRemaining)
        {
            this.secondsRemaining = secondsRemaining;
            type = SlingoEventType.CHARS_CHALLENGE_TALLY_TICK;
        }
    }
}
