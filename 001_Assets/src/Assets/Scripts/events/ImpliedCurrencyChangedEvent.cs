/*
 * A payload-free event tagged IMPLIED_CURRENCY_CHANGED_EVENT; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class ImpliedCurrencyChangedEvent : BaseEvent
    {
        public ImpliedCurrencyChangedEvent()
        {
            type = SlingoEventType.IMPLIED_CURRENCY_CHANGED_EVENT;
        }
    }
}
