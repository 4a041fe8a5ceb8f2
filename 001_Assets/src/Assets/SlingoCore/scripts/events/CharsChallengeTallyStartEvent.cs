/*
 * Event with no payload, tagged CHARS_CHALLENGE_TALLY_START and told apart only by its type.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeTallyStartEvent : BaseEvent
    {
        public CharsChallengeTallyStartEvent()
        {
            type = SlingoEventType.CHARS_CHALLENGE_TALLY_START;
        }
    }
}
