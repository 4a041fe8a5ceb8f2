/*
 * Event tagged CHARS_CHALLENGE_AVAILABILITY that carries an availability flag fixed at
 * construction. Only this class or its subclasses can change the flag.
 */
namespace com.pellano.slingo.events
{
    public class CharsChallengeAvailabilityEvent : BaseEvent
    {
        public CharsChallengeAvailabilityEvent(bool available)
        {
            IsAvailable = available;
            type = SlingoEventType.CHARS_CHALLENGE_AVAILABILITY;
        }

        public bool IsAvailable { get; protected set; }
    }
}
