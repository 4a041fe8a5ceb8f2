/*
 * Runs the heart refill dialog. Initialize fills the popup with items from the default heart store
 * and logs a screen event. Asking sends a heart gift request when online and logged in to
 * Facebook, or else pushes the Facebook connect dialog. Confirming builds a PurchaseHeartsAction
 * for the selected item and runs it at once if PremiumGold covers the cost. Otherwise the action
 * is queued with PurchaseManager and the spinner store opens; the queue is run or cleared when
 * that store reports complete or cancelled.
 */
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;

public class HeartStoreHelper : AbstractDialogHelper 
{
	/// <summary>
	/// Holds the action built on the latest confirm. RemoveEventListeners uses it to detach the
	/// popup's OnHeartsPurchased handler, and the store-complete path reads its item.
	/// </summary>
	PurchaseHeartsAction purchaseAction;

    public HeartStoreHelper()
        : base()
    {
        priority = 3;
    }

    public override void Initialize(Object prefab, GameObject go)
    {
        base.Initialize(prefab, go);
        
        Store heartStore = PurchaseManager.instance.GetStoreById("heart_store_default");
        // Needs a StoreHeartRefillPopup on the dialog and an existing heart_store_default store,
        // because both are used without checks.
        StoreHeartRefillPopup dialogue = dialog.GetComponent<StoreHeartRefillPopup>();
        dialogue.SetPurchaseItems(heartStore.GetItems());
        
        DrareVanManager.Instance.CustomEvent(DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached, "Hearts", "Refill", "Screen", null);
        
    }

    protected override void AddEventListeners()
	{
		if(dialog != null)
		{
            StoreHeartRefillPopup confirmButton = dialog.GetComponent<StoreHeartRefillPopup>();
			if(confirmButton != null)
			{
                confirmButton.AskClickedEvent += OnHeartDialogAsked;
                confirmButton.ConfirmClickedEvent += OnHeartDialogConfirm;
			}
		}
	}

	protected override void RemoveEventListeners()
	{	
		if(dialog != null)
		{
            StoreHeartRefillPopup confirmButton = dialog.GetComponent<StoreHeartRefillPopup>();
            if (confirmButton != null)
            {
            	if(purchaseAction != null)
				{
					purchaseAction.PurchaseActionCompleteEvent -= confirmButton.OnHeartsPurchased;
				}
                confirmButton.AskClickedEvent -= OnHeartDialogAsked;
                confirmButton.ConfirmClickedEvent -= OnHeartDialogConfirm;            
            }
		}
	}

    private void OnHeartDialogAsked(GameObject go)
    {
        if (NetworkWrapper.Instance.IsOnline && Facebook.Unity.FB.IsLoggedIn)
        {
            AudioManager.instance.Play("GSKDialogAskFriendClick");
            Gift heart = DataManager.Instance.GetGiftByType(7);
            // The quantity is set to 1, so each request asks for a single heart.
            heart.qty = 1;

            NetworkWrapper.Instance.SendGiftRequest(heart, null);
        }
        else
        {
            //Log in to Fb
            PopupManager.Instance.RequestPushDialog(DialogType.CONNECT_TO_FACEBOOK);
        }

        RemoveEventListeners();
    }

    private void OnHeartDialogConfirm(GameObject go)
    {
        StoreHeartRefillPopup confirmButton = go.GetComponent<StoreHeartRefillPopup>();
        if (confirmButton != null)
        {
            PurchaseItem item = confirmButton.GetSelectedItem();
            if (item != null)
            {
                purchaseAction = new PurchaseHeartsAction();
                purchaseAction.Initialize(item);
				purchaseAction.PurchaseActionCompleteEvent += confirmButton.OnHeartsPurchased;

                // The cost is compared with PremiumGold; for example, with 40 gold an item costing
                // 50 takes the queued path.
                if (DataManager.Instance.GetCurrentPlayer().PremiumGold >= item.cost)// User has enough gold to make purchase, so handle it.
                {
                	AudioManager.instance.Play("GSKDialogPurchaseClick");
					
                    purchaseAction.Execute();
                }                
                else // User does not enough gold, send them to gold store
                {
                    AudioManager.instance.Play("GSKGenericClick");
                    // The action is queued rather than run, so the purchase waits until the store
                    // reports a completed purchase.
                    PurchaseManager.instance.AddPurchaseAction(purchaseAction);
                    DisplaySpinnerStore();
                }
            }
        }
    }

    private void DisplaySpinnerStore()
    {
        if (NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.STORE);
            // Listeners are added only when the store is actually pushed. Each handler removes
            // both, so one store visit yields one outcome.
            EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
            EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
        }
        else
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
    }
    
    //If we quit transaction, we clear out all pending purchase actions
    private void OnSpinnerStoreCancel(IEvent evt)
    {
    	EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);

		PurchaseManager.instance.ClearPurchaseActions();        
    }
    
    //Only when we are successful from the gold store, do we execute the pending purchase
    private void OnSpinnerStorePurchase(IEvent evt)
    {
    	EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);

        PurchaseItem heartItem = purchaseAction.GetItem();

		if (heartItem == null)
			return;

        // Gold is checked again because a completed store purchase may still leave too little; for
        // example, 40 gold against a 50 cost reopens the store, which adds both listeners again.
        if (DataManager.Instance.GetCurrentPlayer().PremiumGold >= heartItem.cost)
        {
        	PurchaseManager.instance.ExecutePurchaseActionStack();
        }
        else
        {
            AudioManager.instance.Play("GSKPwrupNullClick");
            DisplaySpinnerStore();
        }
    }    
}
