/*
 * A payload-free event tagged ROCKET_COMPLETE; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class RocketCompleteEvent : BaseEvent
    {

        public RocketCompleteEvent()
        {
            type = SlingoEventType.ROCKET_COMPLETE;
        }

    }
}
