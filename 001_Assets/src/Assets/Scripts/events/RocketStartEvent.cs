/*
 * A payload-free event tagged ROCKET_START; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class RocketStartEvent : BaseEvent
    {

        public RocketStartEvent()
        {
            type = SlingoEventType.ROCKET_START;
        }

    }
}
