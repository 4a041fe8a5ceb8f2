/*
 * A payload-free event tagged SPIN_BUTTON_CLICK; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class SpinButtonClickEvent : BaseEvent
    {

        public SpinButtonClickEvent()
        {
            type = SlingoEventType.SPIN_BUTTON_CLICK;
        }

    }
}
