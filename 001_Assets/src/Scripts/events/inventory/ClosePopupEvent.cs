/*
 * A payload-free event tagged CLOSE_POPUP; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class ClosePopupEvent : BaseEvent
    {

        public ClosePopupEvent()
        {
            type = SlingoEventType.CLOSE_POPUP;
        }
    }
}
