/*
 * A payload-free event tagged SPIN_LOAD, also built by the dispatcher's obsolete TriggerEvent
 * overload.
 */
namespace com.pellano.slingo.events
{
    public class SpinLoadEvent : BaseEvent
    {

        public SpinLoadEvent()
        {
            type = SlingoEventType.SPIN_LOAD;
        }

    }
}
