/*
 * Event with no payload, tagged CHARS_CHALLENGE_TALLYING_DONE and told apart only by its type.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeTallyingDoneEvent : BaseEvent
    {
        public CharsChallengeTallyingDoneEvent()
        {
            type = SlingoEventType.CHARS_CHALLENGE_TALLYING_DONE;
        }
    }
}
