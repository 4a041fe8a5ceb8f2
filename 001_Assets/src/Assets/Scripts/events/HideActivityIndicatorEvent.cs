/*
 * A payload-free event tagged HIDE_ACTIVITY_INDICATOR; the constructor only sets its type and
 * nothing else.
 */
namespace com.pellano.slingo.events
{
    public class HideActivityIndicatorEvent : BaseEvent
    {

        public HideActivityIndicatorEvent()
        {
            type = SlingoEventType.HIDE_ACTIVITY_INDICATOR;
        }

    }
}
