/*
 * Tagged STORE_PURCHASE, it carries a PurchaseItem and a store type string, which defaults to
 * "premiumStores" when omitted.
 */
namespace com.pellano.slingo.events
{
    public class StorePurchaseEvent : BaseEvent
    {
        public PurchaseItem item;
        public string storeType;
        public StorePurchaseEvent(PurchaseItem item, string storeType = "premiumStores")
        {
            type = SlingoEventType.STORE_PURCHASE;

            this.item = item;
            this.storeType = storeType;
        }
    }
}
