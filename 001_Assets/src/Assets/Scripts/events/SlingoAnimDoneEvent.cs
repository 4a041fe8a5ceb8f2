/*
 * A payload-free event tagged SLINGO_ANIM_DONE, also built by the dispatcher's obsolete
 * TriggerEvent overload.
 */
namespace com.pellano.slingo.events
{
    public class SlingoAnimDoneEvent : BaseEvent {

        public SlingoAnimDoneEvent()
        {
            type = SlingoEventType.SLINGO_ANIM_DONE;
        }
    }
}
