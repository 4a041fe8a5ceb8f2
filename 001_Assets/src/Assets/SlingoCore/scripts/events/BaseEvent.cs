/*
 * Stores the event type a subclass sets, for GetEventType. If a subclass never sets it, it stays
 * the enum's zero value.
 */
namespace com.pellano.slingo.events
{
    public class BaseEvent : IEvent
    {
        protected SlingoEventType type;

        public BaseEvent()
        {
        }
		
        public SlingoEventType GetEventType()
        {
            return type;
        }
    }
}
