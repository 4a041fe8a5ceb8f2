/*
 * Event tagged CHARS_CHALLENGE_TICK that carries a public, writable secondsRemaining count set
 * from the constructor argument.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeTickEvent : BaseEvent
    {
        public long secondsRemaining;

        public CharsChallengeTickEvent(long secondsRemaining)
        {
            this.secondsRemaining = secondsRemaining;
            type = SlingoEventType.CHARS_CHALLENGE_TICK;
        }
    }
}
