/// <summary>
/// An action that is taken when a player attempts to buy hearts from the shop
/// </summary>
public class PurchaseHeartsAction : IPurchaseAction
{
	public delegate void PurchaseActionCompleteDelegate();
	public event PurchaseActionCompleteDelegate PurchaseActionCompleteEvent;

	private PurchaseItem purchaseItem;

	/// <summary>
	/// Initialize takes a reference to the PurchaseItem object that has the details about what action 
	/// needs to be taken. This method is expected to called once right after instantiation.
	/// </summary>
	public void Initialize(PurchaseItem item)
	{
		purchaseItem = item;
	}

	/// <summary>
	/// Execute, as mentioned earlier, is called within the PurchasePopupController as a visual treatment.
	/// </summary>
	public void Execute()
	{
		// Unlike the coins action, this dispatches with the "standardStores" store set.
		com.pellano.slingo.events.EventDispatcher.TriggerEvent(
			new com.pellano.slingo.events.StorePurchaseEvent(this.purchaseItem, "standardStores")
			);
		// Listeners get no argument and must call GetItem for details. The null check skips the
		// call when nobody subscribed.
		if (PurchaseActionCompleteEvent != null)
		{
			PurchaseActionCompleteEvent();
		}
	}

	/// <summary>
	/// Returns the PurchaseItem with its details that will be used to perform the purchase
	/// </summary>
	public PurchaseItem GetItem()
	{
		return purchaseItem;
	}
}
