/*
 * Runs the coin store popup. Initialize fills it with the items of the "coin_store_default" store
 * and the player's coins, sets the reward-video option, and subscribes to availability changes
 * until Destroy. A purchase click runs a PurchaseCoinsAction at once when premium gold covers it.
 * Otherwise it queues the action, opens the store dialog, and runs the queued stack once a
 * completed purchase leaves enough gold. A reward-ad click detaches the popup's click handlers
 * until the reward claim reattaches them.
 */
using System;
using UnityEngine;

public class CoinStoreHelper : AbstractDialogHelper
{
    /// <summary>
    /// Replaced on every purchase click and read later by OnSpinnerStorePurchase, so it holds the
    /// most recently clicked item.
    /// </summary>
    private PurchaseCoinsAction purchaseAction;
    
    public CoinStoreHelper()
    {
        priority = 3;
    }

    public override void Initialize(UnityEngine.Object prefab, GameObject go)
    {
        // The base call must come first: it sets dialog, which the GetComponent lookup below
        // reads, and it also attaches the popup's click handlers.
        base.Initialize(prefab, go);

        Store store = PurchaseManager.instance.GetStoreById("coin_store_default");
        StoreCoinRefillPopup popup = dialog.GetComponent<StoreCoinRefillPopup>();
        popup.SetPurchaseItems(store.GetItems());
        popup.SetCoinQuantity(DataManager.Instance.GetCurrentPlayer().Coins);
        
        ConfigureRewardVideoAvailability();
        com.pellano.slingo.events.EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.REWARD_VIDEO_AVAILABILITY_CHANGED, OnRewardVideoAvailabilityChanged);
    }

    public override void Destroy(GameObject go)
    {
        base.Destroy(go);
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.REWARD_VIDEO_AVAILABILITY_CHANGED, OnRewardVideoAvailabilityChanged);
    }

    private void ConfigureRewardVideoAvailability()
    {
        bool rewardEnabled = RewardAdsManager.Instance.AreRewardAdsEnabled(RewardAdPlacementType.COIN_STORE);
        bool rewardVideoAvailable = RewardAdsManager.Instance.IsRewardVideoAvailable(RewardAdPlacementType.COIN_STORE);
        
        // Being offline turns the reward option off, but the availability flag is still passed
        // through unchanged.
        if (!NetworkWrapper.Instance.IsOnline)
        {
            rewardEnabled = false;
        }

        var popup = dialog.GetComponent<StoreCoinRefillPopup>();
        if (popup != null)
        {
            popup.SetRewardVideoAvailability(rewardEnabled, rewardVideoAvailable);
        }
    }
    
    private void OnRewardVideoAvailabilityChanged(com.pellano.slingo.events.IEvent evt)
    {
        var rewardAvailabilityEvent = evt as com.pellano.slingo.events.RewardVideoAvailabilityChangedEvent;
        if (rewardAvailabilityEvent != null)
        {
            ConfigureRewardVideoAvailability();
        }
    }    
    
    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<StoreCoinRefillPopup>();
            if (popup != null)
            {
                popup.PurchaseClickedEvent += OnCoinDialogPurchase;
                popup.RewardClickedEvent += OnRewardAdClick;
            }
        }
    }
    
    protected override void RemoveEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<StoreCoinRefillPopup>();
            if (popup != null)
            {
                popup.PurchaseClickedEvent -= OnCoinDialogPurchase;
                popup.RewardClickedEvent -= OnRewardAdClick;
            }
        }
    }
    
    private void OnCoinDialogPurchase(PurchaseItem item)
    {
        // Example: with item.cost 500, a usable balance of 800 executes the action now, while 300
        // queues it with PurchaseManager and requests the store dialog.
        purchaseAction = new PurchaseCoinsAction();
        purchaseAction.Initialize(item);

        if (DataManager.Instance.GetCurrentPlayer().GetUsableBalance(CurrencyType.PREMIUM_GOLD) >= item.cost)
        {
            purchaseAction.Execute();
        }
        else
        {
            PurchaseManager.instance.AddPurchaseAction(purchaseAction);
            DisplaySpinnerStore();       
        }

        // On either path the popup stops forwarding clicks; within this class only OnClaimReward
        // attaches them again.
        RemoveEventListeners();
    }
    
    private void OnRewardAdClick()
    {
        RemoveEventListeners();
        // The claim listener is subscribed before ShowRewardVideo, so it is in place whenever the
        // claim event arrives.
        com.pellano.slingo.events.EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.REWARD_CLAIM, OnClaimReward);
        RewardAdsManager.Instance.ShowRewardVideo(RewardAdPlacementType.COIN_STORE, "rewarded_video_coin_store");
    }

    private void OnClaimReward(com.pellano.slingo.events.IEvent evt)
    {
        // Refreshes the reward option, reattaches the click handlers and then unsubscribes itself,
        // so one claim is handled per ad click.
        ConfigureRewardVideoAvailability();
        AddEventListeners();
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.REWARD_CLAIM, OnClaimReward);
    }
    
    /// <summary>
    /// When online, pushes the store dialog and subscribes to both purchase outcomes; when offline,
    /// only the not-online dialog is pushed and the queued action stays with PurchaseManager.
    /// </summary>
    private void DisplaySpinnerStore()
    {
        if (NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.STORE);
            com.pellano.slingo.events.EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
            com.pellano.slingo.events.EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
        }
        else
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
    }
    
    private void OnSpinnerStoreCancel(com.pellano.slingo.events.IEvent evt)
    {
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
        // Cancelling clears the whole queued action stack, including the coin purchase queued by
        // OnCoinDialogPurchase.
        PurchaseManager.instance.ClearPurchaseActions();
    }
    
    private void OnSpinnerStorePurchase(com.pellano.slingo.events.IEvent evt)
    {
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
        com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
        PurchaseItem item = purchaseAction.GetItem();
        if (item == null)
        {
            return;
        }

        // Enough PremiumGold runs the queued stack. Otherwise a sound plays and
        // DisplaySpinnerStore subscribes again, repeating until gold suffices or the player
        // cancels.
        if (DataManager.Instance.GetCurrentPlayer().PremiumGold >= item.cost)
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
