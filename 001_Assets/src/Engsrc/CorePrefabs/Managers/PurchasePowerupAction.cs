/*
 * Wraps one PurchaseItem as a purchase action. Execute raises a STANDARD_STORES purchase event,
 * which PurchaseManager sends to NetworkWrapper.BuyItems, and then notifies subscribers. Call
 * Initialize first.
 */
using UnityEngine;
using com.pellano.slingo.events;

public class PurchasePowerupAction : IPurchaseAction 
{

	#region local variables
	private PurchaseItem purchaseItem;
	public delegate void PurchaseActionCompleteDelegate(PurchaseItem item);
	public event PurchaseActionCompleteDelegate PurchaseActionCompleteEvent;
	#endregion

	#region public methods	
	public PurchasePowerupAction()	
	{	
	}	
	public void Initialize(PurchaseItem item)
	{
		purchaseItem = item;
	}
	#endregion
	
	#region interface implementation
	public void Execute()
	{
		EventDispatcher.TriggerEvent( new StorePurchaseEvent( purchaseItem, PurchaseManager.STANDARD_STORES ));		
		// Subscribers are told as soon as the event is raised; Execute does not wait for a
		// purchase result.
		if (PurchaseActionCompleteEvent != null)
		{
			PurchaseActionCompleteEvent(purchaseItem);		
		}
	}	
	public PurchaseItem GetItem()
	{
		return purchaseItem;
	}
	#endregion
}
