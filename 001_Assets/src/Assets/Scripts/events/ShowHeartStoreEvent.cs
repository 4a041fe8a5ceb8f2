/*
 * A payload-free event tagged SHOW_HEART_STORE; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class ShowHeartStoreEvent : BaseEvent
    {
        public ShowHeartStoreEvent()
        {
            type = SlingoEventType.SHOW_HEART_STORE;
        }
    }
}
