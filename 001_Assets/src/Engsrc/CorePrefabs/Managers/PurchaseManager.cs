/*
 * Keeps the store catalog from a server response and runs in-app purchases through Unibiller.
 * OnStoreList builds the premium, standard and combined store collections. Unibiller is started
 * once store data has arrived and Initialize has run, and it registers the external ids of premium
 * items as consumables. A StorePurchase event sends premium items to Unibiller and all others to
 * NetworkWrapper.BuyItems, and Unibiller's callbacks then report completion, cancellation or
 * failure. A completed purchase is either queued during loading scenes or turned into tokens that
 * are tracked and dispatched to analytics, and a separate list of purchase actions runs newest
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;
using Facebook.MiniJSON;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;

public class PurchaseManager : BaseManager 
{
	/// <summary>
	/// Store type tags: OnStorePurchase compares an event's storeType with PREMIUM_STORES, and
	/// OnStoreList reads standard stores from the NON_PREMIUM_STORES response key.
	/// </summary>
	public const string STANDARD_STORES="standardStores";
	public const string PREMIUM_STORES="premiumStores";
	public const string NON_PREMIUM_STORES="nonPremiumStores";
	
	public const string POWERUP_STORE="power_up_store_default";
	public const string SPIN_STORE = "spin_store_default";
	public const string PREMIUM_SPIN_STORE = "default_mobile";

    /// <summary>
    /// Singleton reference assigned by the first Awake that finds it empty.
    /// </summary>
    public static PurchaseManager instance;
	/// <summary>
	/// Filled from Unibiller.AllPurchasableItems when the biller reports ready.
	/// </summary>
	private PurchasableItem[] items;
	/// <summary>
	/// The three store collections are replaced as a whole by each OnStoreList call, never edited
	/// in place.
	/// </summary>
	private List<Store> premiumStores;
	private List<Store> standardStores;
	private Dictionary<string, Store> allStores;
    /// <summary>
    /// Becomes true on the first OnStoreList and stays true; InitializeUnibiller does nothing until
    /// it is set.
    /// </summary>
    private bool dataSet = false;
	/// <summary>
	/// Set at the start of HandlePurchaseEvent, and read later by the failure dialog's button
	/// handler.
	/// </summary>
	private PurchasableItem lastPurchase;
	/// <summary>
	/// Purchases received during loading or title scenes, held until ProcessPendingPurchases
	/// replays them.
	/// </summary>
	private List<PurchaseEvent> pendingPurchases = new List<PurchaseEvent>();
	#region public methods

	public PurchaseManager()
	{		
	}

	void Awake()
	{
		// A second manager destroys its own game object, and the first one stays the singleton.
		if(instance != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			instance = this;
		}
		
		// Keeps the manager alive across scene loads, so the queued purchases and store data
		// survive them.
		DontDestroyOnLoad(this);			
		
		// Empty collections let lookups made before any store response find nothing instead of
		// meeting null.
		premiumStores = new List<Store>();
		standardStores = new List<Store>();	
		allStores = new Dictionary<string, Store>();
	}

	/// <summary>
	/// Finishes in one step; when offline, billing startup is left to OnInternetChanged or
	/// OnStoreList.
	/// </summary>
	public override IEnumerator Initialize ()
	{
		if ( NetworkWrapper.Instance.IsOnline )
		{
			InitializeUnibiller();
		}
		EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetChanged);
		// OnStoreList checks this flag to decide whether it must start Unibiller itself.
		isInitialized = true;
		yield break;
	}

	#region private methods
	/// <summary>
	/// Handlers are attached before Initialise so the ready and purchase callbacks are not missed.
	/// </summary>
	private void InitializeUnibiller()
	{
		if ( dataSet  && premiumStores != null)
		{
			Unibiller.onBillerReady                 += onBillerReady;
            Unibiller.onTransactionsRestored        += onTransactionsRestored;
            Unibiller.onPurchaseCancelled           += onCancelled;
            Unibiller.onPurchaseFailed              += onFailed;
            Unibiller.onPurchaseCompleteEvent       += onPurchased;

			List<Unibill.ProductDefinition> productDefs = GetExternalStoreItems();

			Unibiller.Initialise(productDefs);
		}
	}

	/// <summary>
	/// Collects product definitions from premium stores only; items that are null or have an empty
	/// externalId are skipped, so a store with externalIds "a", "" and "b" adds two consumables.
	/// </summary>
	private List<Unibill.ProductDefinition>  GetExternalStoreItems()
	{
		int len = premiumStores.Count;

		List<Unibill.ProductDefinition> productDefs = new List<Unibill.ProductDefinition> ();
	
		for(int i = 0; i < len; i++) 
		{
			Store store = premiumStores[i];
			PurchaseItem[] items = store.GetItems();
			if(items != null) 
			{
				for(int j = 0, listcount = items.Length; j < listcount; j++) 
				{
					PurchaseItem item = items[j];
					if( item != null && !string.IsNullOrEmpty(item.externalId) ) 
						productDefs.Add ( new Unibill.ProductDefinition(item.externalId, PurchaseType.Consumable));
				}
			}
		}

		return productDefs;
	}

	public bool IsDataPresent()
	{
		return dataSet;
	}	
	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public Store GetStoreById(string storeId)
	{
		if (allStores.ContainsKey(storeId))
		{
			return allStores[storeId];
		}
		
		return null;
	}

    /**
	 * Returns PurchaseItem with given externalId
	 */
	public PurchaseItem GetItem(string externalId)
	{
		PurchaseItem item = null;
		// Returns the first match in the dictionary's enumeration order, or null when no store
		// holds the id.
		foreach (string storeId in allStores.Keys)
		{
			item = GetItem(externalId, storeId);
			if (item != null)
			{
				break;
			}
		}
		return item;		
	}

	/// <summary>
	/// Maps a Unibill internal id back to a store item by looking up each item's externalId in
	/// Unibiller and comparing the resulting Id, across every item of every store.
	/// </summary>
	public PurchaseItem GetPurchaseItemByUnibillInternalId(string unibillInternalId) {
		foreach (Store store in allStores.Values)
		{
			PurchaseItem[] items = store.GetItems ();
			foreach (PurchaseItem i in items) {
				PurchasableItem pItem = Unibiller.GetPurchasableItemById(i.externalId);
				if(pItem != null && pItem.Id == unibillInternalId) {
					return i;
				}
			}
		}
		return null;
	}

	public PurchaseItem GetItem(string externalId, string storeId)
	{
		PurchaseItem item = null;		
		
		// The indexer needs storeId to be a key; the else branch covers a key whose value is null.
		Store store = allStores[storeId];
		
		if (store != null)
		{
			PurchaseItem[] items = store.GetItems();
			foreach (PurchaseItem i in items)
			{
				if (i.externalId == externalId)
				{
					item = i;
					break;
				}			
			}	
		} else {
			DrareVanManager.Instance.ErrorEvent("invalid storeId", "PurchaseManager.GetPurchaseItem() store not found for storeId:" + storeId);
		}
		
		return item;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown store and NullReferenceException when the store
	/// has no item array, but returns null for an empty list or when no description matches,
	/// because First's exception is caught.
	/// </summary>
	public PurchaseItem GetItemByDescription(string description, string storeId)
	{
		if(allStores != null)
		{
			if(allStores.ContainsKey(storeId))
			{
				PurchaseItem[] purchaseList = allStores[storeId].GetItems();
				
				if(purchaseList != null)
				{
					if(purchaseList.Length > 0)
					{
						PurchaseItem purchaseItem = null;
						
						try
						{
							purchaseItem = purchaseList.First<PurchaseItem>(
								delegate(PurchaseItem inPurchaseItem) 
								{ return (inPurchaseItem.description == description); } );
						}
						catch(Exception e) 
						{
							// swallow exception as a 'false'
						}
						
						return purchaseItem;
					}
				}
				else
					throw new NullReferenceException("[PurchaseManager]::GetItemByDescription: this.allStores[" + storeId + "] is null");
			}
			else
				throw new System.Collections.Generic.KeyNotFoundException("[PurchaseManager]::GetItemByDescription: this.allStores does not contain " + storeId);
		}
		else
			throw new NullReferenceException("[PurchaseManager]::GetItemByDescription: this.allStores is null");
		
		return null;
	}

	/// <summary>
	/// Caches every purchasable item whatever state is reported.
	/// </summary>
	private void onBillerReady(UnibillState state) {
		items = Unibiller.AllPurchasableItems;
	}

	private void onTransactionsRestored (bool success)
	{
	}

	/// <summary>
	/// Replays each deferred purchase flagged as restored and then empties the queue; callers run
	/// it once loading scenes are over.
	/// </summary>
	public void ProcessPendingPurchases ()
	{
		foreach ( PurchaseEvent evt in pendingPurchases)
		{
			HandlePurchaseEvent(evt, true);
		}
		pendingPurchases.Clear();
	}

	private void onPurchased(PurchaseEvent evt) 
	{
		// In the NONE, LoadingMode or TitleScreenMode scenes the event is queued and a
		// purchase_deferred log is sent instead of handling it now.
		if (Application.loadedLevelName==SceneMode.NONE.ToString() || Application.loadedLevelName==SceneMode.LoadingMode.ToString() || Application.loadedLevelName==SceneMode.TitleScreenMode.ToString())
		{
			pendingPurchases.Add(evt);

			Dictionary<string, object> remoteDebug = new Dictionary<string, object>();
			remoteDebug["event"] = "purchase_deferred";
			Dictionary<string, object> purchaseInfo = new Dictionary<string, object>();
			purchaseInfo["sku"] = evt.PurchasedItem.Id;
			purchaseInfo["txid"]= evt.TransactionId;
			remoteDebug["purchase_info"] = purchaseInfo;

			NetworkWrapper.Instance.LogRemote("INFO", "iap", "Purchase was deferred because it was recieved during loading or titlescreen. This is likely a restore transaction.", remoteDebug);
			return;
		}

		HandlePurchaseEvent(evt);
	}

	/// <summary>
	/// Logs the response, finds the matching store item, derives the platform tokens, tracks the
	/// purchase and dispatches analytics; any exception, such as an empty receipt, is reported and
	/// the failure dialog is shown.
	/// </summary>
	private void HandlePurchaseEvent(PurchaseEvent evt, bool restored=false) 
	{
		lastPurchase =  evt.PurchasedItem;


		Dictionary<string,object> pprd = new Dictionary<string, object>();
		pprd["event"] = "purchase_response";
        Dictionary<string,object> purchasse = new Dictionary<string, object>();
		pprd["purchase_info"] = purchasse;
        purchasse["sku"] = lastPurchase.Id;
        purchasse["name"] = lastPurchase.name;
        purchasse["txid"] = evt.TransactionId;
        purchasse["restored"] = restored;

        NetworkWrapper.Instance.LogRemote("INFO", "iap", "Unbill response.", pprd);

		try
		{
			PurchaseItem item = GetPurchaseItemByUnibillInternalId( lastPurchase.Id ); 

			if (string.IsNullOrEmpty(evt.Receipt))
			{
				throw new Exception(PurchaseErrorCodes.EMPTY_RECEIPT.ToString());
			}	
			
			string purchasePlatformToken = string.Empty;
			string purchaseSignature = string.Empty;
			string purchaseProductString = string.Empty;
			string purchaseProductToken = string.Empty;
			// The transaction id starts as a fresh GUID and is replaced by the Google Play orderId
			// when one is found.
			Guid purchasePlatformTransactionGuid = Guid.NewGuid();
			string purchasePlatformTransactionId = purchasePlatformTransactionGuid.ToString();



			if (purchasePlatformTransactionId == string.Empty)
			{
				throw new Exception(PurchaseErrorCodes.EMPTY_TRANSACTION_ID.ToString());
			}		
		
			// A receipt starting with "{" is treated as JSON (the Android branch); any other
			// receipt is handled as an Apple receipt.
			if (evt.Receipt.IndexOf("{") == 0)
			{
				//Its an android!

				if (Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
				{
					// The Play receipt holds a "json" string, itself JSON with "orderId", and a
					// "signature"; the orderId serves as both transaction id and product token.
					Dictionary<string, object> PlayResponse = Json.Deserialize(evt.Receipt) as Dictionary<string, object>;
				
					if (PlayResponse != null && PlayResponse.ContainsKey("json"))
					{
						purchaseProductString = PlayResponse["json"].ToString();
						Dictionary<string, object> PlayResponseJson = Json.Deserialize(purchaseProductString) as Dictionary<string, object>;
						
						if (PlayResponseJson != null && PlayResponseJson.ContainsKey("orderId"))
						{
							purchasePlatformTransactionId = PlayResponseJson["orderId"].ToString();
							purchaseProductToken = purchasePlatformTransactionId; 
						}
					}
					
					if (PlayResponse != null && PlayResponse.ContainsKey("signature"))
					{
						purchaseSignature = PlayResponse["signature"].ToString();
					}
				}

				// For every JSON receipt, Google Play or not, the whole receipt's UTF-8 bytes are
				// Base64-encoded as the platform token.
				byte[] data = System.Text.Encoding.UTF8.GetBytes(evt.Receipt);
				purchasePlatformToken =  Convert.ToBase64String(data, 0, data.Length);
			}
			else
			{
				//Its an apple
				purchasePlatformToken = evt.Receipt;
				// The Apple receipt serves as both token and product string, and Unibill's
				// transaction id, when present, becomes the product token.
				purchaseProductString = purchasePlatformToken;
				if (evt.TransactionId != null)
				{
					purchaseProductToken = evt.TransactionId;
				}
			}	
			
			if (purchasePlatformToken == string.Empty)
			{
				throw new Exception(PurchaseErrorCodes.EMPTY_PURCHASE_TOKEN.ToString());
			}

			// Tracks the total granted amount, for example baseAmount 100 plus bonusAmount 20
			// gives 120.
			NetworkWrapper.Instance.TrackPurchase(item.baseAmount + item.bonusAmount,
                item.cost,
                purchasePlatformTransactionId,
                purchasePlatformToken,
                item,restored);

			// Exactly one DispatchPurchaseEvent runs per successful purchase: with true for a
			// first-time buyer, otherwise with false at the later check.
			bool isFirstTime = false;

			if (DataManager.Instance != null && DataManager.Instance.GetCurrentPlayer() != null)
			{
				isFirstTime = DataManager.Instance.GetCurrentPlayer().IsFirstTimeBuyer;
				if (isFirstTime == true)
				{
					DrareVanManager.Instance.DispatchPurchaseEvent(item.GetUpsightEconomyEventCode(),
                                                                     true,
                                                                     lastPurchase,
                                                                     item,
                                                                     purchaseProductToken,
                                                                     purchaseProductString,
                                                                     purchaseSignature);
				}
				DrareVanManager.Instance.CustomEvent(DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached, item.GetUpsightCode(), "Bought", item.baseAmount.ToString());
			} 
			else
			{
				// With no current player, isFirstTime stays false, so the purchase is still
				// dispatched as a non-first-time one.
				DrareVanManager.Instance.DevLogEvent("warning", "Restore transaction happened for player.");
			}
			
			if (isFirstTime == false) // If the player is a first time buyer, we dispatch the event separately
			{
				DrareVanManager.Instance.DispatchPurchaseEvent(item.GetUpsightEconomyEventCode(),
                                                                  false,
                                                                  lastPurchase,
                                                                  item,
                                                                  purchaseProductToken,
                                                                  purchaseProductString, 
                                                                  purchaseSignature);
			}
		}
		catch (Exception e)
		{
			// The exception message is lowercased before it is reported.
			DrareVanManager.Instance.ErrorEvent(e.Message.ToLower());
			DisplayErrorDialogue();
		}
	}
	/// <summary>
	/// Hides the activity indicator, then pushes a localized failure popup whose button runs
	/// OnActionButtonClick.
	/// </summary>
	private void DisplayErrorDialogue()
	{
		EventDispatcher.TriggerEvent(new HideActivityIndicatorEvent());
		GameObject dialog = PopupManager.Instance.RequestPushDialog(DialogType.CUSTOM_MESSAGE);
		CustomMessagePopup popup = dialog.GetComponent<CustomMessagePopup>();
		popup.SetTitle(Localization.Localize("purchase_fail_dialog_title"));
		popup.SetCaption(Localization.Localize("purchase_fail_dialog_caption"));
		popup.SetButtonLabel(Localization.Localize("purchase_fail_dialog_button_label"));
		popup.SetAction(new EventDelegate.Callback(OnActionButtonClick));
	}
	private void OnActionButtonClick()
	{
		// Empty strings are sent when no purchase has been recorded yet.
		string productId = string.Empty;
		string localizedPrice = string.Empty;
		
		if (lastPurchase != null)
		{
			productId = lastPurchase.Id;
			localizedPrice = (!string.IsNullOrEmpty(lastPurchase.localizedPriceString))?lastPurchase.localizedPriceString:string.Empty;
		}

		// The tweak defaults to true, so the feedback dialog opens unless it is turned off.
		if (TelmeVan.Development.MCM.Tweaks.GetBool("apptentiveEnabled", true))
			Apptentive.FailedPurchaseDialog(DataManager.Instance.GetCurrentPlayer().UserId, SystemInfo.deviceModel, productId, localizedPrice);
	}

	/// <summary>
	/// Shows the cancel dialog and logs the sku, then hides the indicator and tells listeners the
	/// purchase was cancelled.
	/// </summary>
	private void onCancelled( PurchasableItem item) 
	{

		GameObject dialog = PopupManager.Instance.RequestPushDialog(DialogType.ERROR);
		MessagingController sw = dialog.GetComponent<MessagingController>();
		ErrorMessagingData.ErrorDefinition definition = new ErrorMessagingData.ErrorDefinition("purchase_cancel_caption", false);
		definition.ErrorTitle = Localization.Get("purchase_cancel_title");
        sw.Configure(definition, null);

		Dictionary<string,object> prd = new Dictionary<string, object>();
		prd["event"] = "purchase_cancel";
		Dictionary<string,object> purchase = new Dictionary<string, object>();
		purchase["sku"] = item.Id;
		prd["purchase_info"] = purchase;

		NetworkWrapper.Instance.LogRemote("INFO", "iap", "Unbill response.", prd);

		EventDispatcher.TriggerEvent(new HideActivityIndicatorEvent());
        EventDispatcher.TriggerEvent(new PurchaseCancelledEvent());
	}

	private void onFailed(PurchasableItem item) 
	{
		// This definition is used only for its ErrorMessage text in the error report.
		ErrorMessagingData.ErrorDefinition definition = new ErrorMessagingData.ErrorDefinition("purchase_fail_caption", false);

		Dictionary<string,object> prd = new Dictionary<string, object>();		
		prd["event"] = "purchase_unibill_failed";		
		Dictionary<string,object> purchase = new Dictionary<string, object>();
		purchase["sku"] = item.Id;
		prd["purchase_info"] = purchase;
		
		NetworkWrapper.Instance.LogRemote("INFO", "iap", "Unibill returned failure to complete purchase.", prd);

		DrareVanManager.Instance.ErrorEvent("purchase_failed::" + item.Id + ": " + definition.ErrorMessage);
		DisplayErrorDialogue();
		// Failures also raise PurchaseCancelledEvent, so listeners handle them the same way as a
		// cancel.
		EventDispatcher.TriggerEvent(new PurchaseCancelledEvent());
	}

	/// <summary>
	/// Parses into new collections and swaps them in at the end, so readers never see a half-built
	/// catalog.
	/// </summary>
	public void OnStoreList(Dictionary<string, object> responseObject)
	{
		List<Store> premium = new List<Store>();
		List<Store> standard = new List<Store>();
		Dictionary<string, Store> all = new Dictionary<string, Store>();

		int len;
		if(responseObject.ContainsKey("stores"))
		{
			List<object> inAppStores = responseObject["stores"] as List<object>;
			
			if(inAppStores != null)
			{
				len = inAppStores.Count;				
				for(int i = 0; i < len; i++) 
				{
					Dictionary<string, object> store = inAppStores[i] as Dictionary<string, object>;
					
					if(store != null) 
					{
						Store inAppStore = new Store(store);	
						
						if(! string.IsNullOrEmpty( inAppStore.GetId() ) )
						{
							premium.Add(inAppStore);	
							// Add throws ArgumentException if two entries under "stores" share an
							// id.
							all.Add(inAppStore.GetId(), inAppStore);
						}
					}
				}
			}
		}
		
		if( responseObject.ContainsKey( NON_PREMIUM_STORES ) )
		{
			List<object> inAppNonePremiumStores = responseObject[ NON_PREMIUM_STORES] as List<object>;
			
			if(inAppNonePremiumStores != null) 
			{
				len = inAppNonePremiumStores.Count;
				for(int i = 0; i < len; i++) 
				{
					Dictionary<string, object> store = inAppNonePremiumStores[i] as Dictionary<string, object>;
					
					if(store != null) 
					{
						Store standardStore = new Store(store);
						
						if(! string.IsNullOrEmpty( standardStore.GetId() ) )
						{
							standard.Add(standardStore);
							
							// When a standard store has the same id as a premium one, the premium
							// store keeps the combined map entry.
							if (!all.ContainsKey(standardStore.GetId()))
							{
								all.Add(standardStore.GetId(), standardStore);
							}
						}
					}
				}
			}
		}

		premiumStores = premium;
		standardStores = standard;
		allStores = all;

		// Unibiller is started here only when dataSet first changes from false to true after
		// Initialize has already run; otherwise Initialize starts it.
		bool ready= dataSet;
		dataSet = true;
		if (isInitialized && ready != dataSet) 
		{
			InitializeUnibiller();
		}

		// Removing before adding keeps a single subscription even when store lists arrive more
		// than once.
		EventDispatcher.RemoveListener(SlingoEventType.STORE_PURCHASE, OnStorePurchase);
		EventDispatcher.AddListener(SlingoEventType.STORE_PURCHASE, OnStorePurchase);
	}

	#endregion
	#region message handlers
	/// <summary>
	/// Premium purchases are checked against Unibiller's catalog and started there behind an
	/// activity indicator; any other store type goes to NetworkWrapper.BuyItems.
	/// </summary>
	public void OnStorePurchase(IEvent e)
	{
		StorePurchaseEvent styEvent = e as StorePurchaseEvent;
		PurchaseItem item = styEvent.item;
		
		if( item != null )
		{
			string storeType = styEvent.storeType;
			if ( storeType != null && storeType == PREMIUM_STORES )
			{
                var purchasableItem = Unibiller.GetPurchasableItemById(item.externalId);
                if ( !ObjectUtils.IsNull(purchasableItem) )
                {
                    EventDispatcher.TriggerEvent( new ShowActivityIndicatorEvent( Localization.Get( "trackpurchase_activityindicator_text" ), 15 ) );

					Dictionary<string,object> prd = new Dictionary<string, object>();
					prd["event"] = "purchase_init";
					Dictionary<string,object> pi = new Dictionary<string, object>();
					pi["item_name"] = item.name;
					prd["purchase_info"] = pi;

					NetworkWrapper.Instance.LogRemote("INFO", "iap", "Purchase initiated.", prd);

					Unibiller.initiatePurchase(purchasableItem);  
                } 
                else 
                {
                    DrareVanManager.Instance.ErrorEvent("purchasableItem null", "PurchaseManager.OnStorePurchase() - purchasableItem is null");
                }
			}
			else
            {
                NetworkWrapper.Instance.BuyItems(item);
            }
		}
	}

	/// <summary>
	/// Retries billing startup when the connection returns and Unibiller is not yet initialised;
	/// InitializeUnibiller still waits for store data.
	/// </summary>
	private void OnInternetChanged(IEvent evt)
	{		
		InternetConnectionChangeEvent iccEvt = evt as InternetConnectionChangeEvent;
		
		if ((iccEvt != null) && (iccEvt.isOnline == true) && (Unibiller.Initialised == false) )
		{
			InitializeUnibiller();
		}
	}
	#endregion

	#endregion
		
	#region PurchaseAction

	/// <summary>
	/// Finds the item across all stores and raises a purchase tagged PREMIUM_STORES whichever store
	/// held it; a null or unknown id does nothing.
	/// </summary>
	public void PurchaseItemById(string purchaseBundleId)
	{
		if (purchaseBundleId == null)
		{
			return;
		}	
		
		PurchaseItem item = GetItem(purchaseBundleId);
		if (item != null)
		{
			EventDispatcher.TriggerEvent( new StorePurchaseEvent( item, PREMIUM_STORES ));
		}
	}

	/// <summary>
	/// Created on first use and run newest first, so it acts as a stack.
	/// </summary>
	private List<IPurchaseAction> purchaseQueue;
	public void AddPurchaseAction(IPurchaseAction purchaseAction)
	{
		if (purchaseQueue == null)
		{
			purchaseQueue = new List<IPurchaseAction>();
		}
		
		purchaseQueue.Add(purchaseAction);
	}
	
	/// <summary>
	/// Runs only the most recently added action on each call and then removes it from the list.
	/// </summary>
	public void ExecutePurchaseActionStack()
	{
		if (purchaseQueue != null && purchaseQueue.Count > 0)
		{
			IPurchaseAction popupAction = purchaseQueue[purchaseQueue.Count - 1];
			
			popupAction.Execute();
			purchaseQueue.Remove(popupAction);
		}
	}
	
	public void ClearPurchaseActions()
	{
		if (purchaseQueue != null)
		{
			purchaseQueue.Clear();
		}
	}
	#region helper methods	
	/// <summary>
	/// True only when online, when Unibiller is initialised and when store data has arrived.
	/// </summary>
	public bool IsAbleToUseGoldenSpinnerStore()
	{
		bool result = NetworkWrapper.Instance.IsOnline && Unibiller.Initialised && IsDataPresent ();
		
		return result;
	}
	#endregion
	#endregion
}
