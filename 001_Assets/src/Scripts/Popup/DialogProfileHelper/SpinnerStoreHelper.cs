/*
 * Listens for the store popup's purchase click at priority 4. On a click it unsubscribes and
 * dispatches a StorePurchaseEvent with the chosen item, tagged premiumStores.
 */
using UnityEngine;

public class SpinnerStoreHelper : AbstractDialogHelper
{    
    public SpinnerStoreHelper() 
	    : base()
	{
	    priority = 4;
	}

	protected override void AddEventListeners()
	{
		if(dialog != null)
		{
			StorePopup confirmButton = dialog.GetComponent<StorePopup>();
			if(confirmButton != null)
			{
				confirmButton.PurchaseClickedEvent += OnSpinnerDialogPurchase;
			}
		}
	}

	protected override void RemoveEventListeners()
	{	
		if(dialog != null)
		{
			StorePopup confirmButton = dialog.GetComponent<StorePopup>();
			if(confirmButton != null)
			{
				confirmButton.PurchaseClickedEvent -= OnSpinnerDialogPurchase;
			}
		}
	}
	
	private void OnSpinnerDialogPurchase(PurchaseItem item)
	{
        // Unsubscribing first means only one purchase click per dialog reaches the event
        // dispatcher.
        RemoveEventListeners();
		com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.StorePurchaseEvent(item, "premiumStores"));
	}
}
