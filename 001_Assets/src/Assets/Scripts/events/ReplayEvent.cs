/*
 * A payload-free event tagged REPLAY, also built by the dispatcher's obsolete TriggerEvent
 * overload.
 */
namespace com.pellano.slingo.events
{
    public class ReplayEvent : BaseEvent
    {
        public ReplayEvent()
        {
            type = SlingoEventType.REPLAY;
        }
    }
}
