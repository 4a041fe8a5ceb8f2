/*
 * Tagged PURCHASE_COMPLETE, it reports a success flag and a store type string, which defaults to
 * "premiumStores" when omitted.
 */
namespace com.pellano.slingo.events
{
	public class PurchaseCompleteEvent : BaseEvent
	{
		public PurchaseCompleteEvent(bool success, string storeType = "premiumStores")
		{
            Success = success;
            StoreType = storeType;

            type = SlingoEventType.PURCHASE_COMPLETE;
		}

        public bool Success { get; set; }

        public string StoreType;
    }
}
