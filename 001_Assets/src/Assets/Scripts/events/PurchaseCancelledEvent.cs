/*
 * A payload-free event tagged PURCHASE_CANCELLED; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class PurchaseCancelledEvent : BaseEvent
    {
        public PurchaseCancelledEvent()
        {
            type = SlingoEventType.PURCHASE_CANCELLED;
        }
    }
}
