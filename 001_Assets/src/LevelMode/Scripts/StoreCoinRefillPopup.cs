/*
 * Coin store popup. Start moves the item template out beside the grid and hides it, then sets the
 * localized texts. SetPurchaseItems sorts the items by cost and clones the template into the grid
 * once per item, subscribing to each clone's click. A click raises PurchaseClickedEvent and
 * dismisses the popup. SetRewardVideoAvailability shows or hides the reward-video item and wires
 * it to RewardClickedEvent. Closing unsubscribes from the grid items and broadcasts a
 * purchase-cancelled event.
 */
using System;
using UnityEngine;

public class StoreCoinRefillPopup : BasePopup
{
    public UILabel caption;
    public UILabel coinQuantity;
    public UIGrid grid;
    public StoreCoinRefillItem storeItemPrefab;
    public UILabel title;
    public StoreCoinRewardItem StoreRewardItem;
    public event PurchaseClickedDelegate PurchaseClickedEvent;
    public event RewardClickedDelegate RewardClickedEvent;

    private void Awake()
    {
        PopupType = DialogType.COIN_STORE;
    }

    private void Start()
    {
        if (grid != null && storeItemPrefab != null)
        {
            // Moving the template to the grid's parent keeps it out of the grid's children, which
            // OnClose walks through.
            storeItemPrefab.transform.parent = grid.transform.parent;
            storeItemPrefab.gameObject.SetActive(false);
        }
        title.text = Localization.Get("store_coin_refill_dialog_title");
        caption.text = Localization.Get("store_coin_refill_dialog_caption");
        base.Configure();
    }

    public override void OnClose()
    {
        // GetComponentsInChildren without arguments skips inactive objects, so only active items
        // are unsubscribed.
        StoreCoinRefillItem[] items = grid.GetComponentsInChildren<StoreCoinRefillItem>();
        int i = items.Length;
        int j = 0;
        while (j < i)
        {
            StoreCoinRefillItem storeItem = items[j];
            storeItem.PurchaseClickedEvent -= new StoreCoinRefillItem.PurchaseDelegate(this.OnItemClicked);
            j++;
        }
        // The cancel event is raised before base.OnClose on every close that reaches this method.
        com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.PurchaseCancelledEvent());
        base.OnClose();
    }

    public void SetCoinQuantity(int coins)
    {
        // The "n0" format adds group separators and no decimals, so 12345 becomes "12,345" in an
        // English culture.
        coinQuantity.text = string.Format("{0:n0}", coins);
    }

    public void SetPurchaseItems(PurchaseItem[] purchaseItems)
    {
        int length = purchaseItems != null ? purchaseItems.Length : 0;
        if (purchaseItems != null)
        {
            // The sort changes the caller's array in place, ordering it by ascending cost.
            Array.Sort(purchaseItems, delegate (PurchaseItem item1, PurchaseItem item2)
                {
                    return item1.cost.CompareTo(item2.cost);
                });
        }
        if (purchaseItems != null && length > 0)
        {
            for (int i = 0; i < length; i++)
            {
                PurchaseItem item = purchaseItems[i];
                // Each clone is placed under the grid with unit scale and zero local position, and
                // grid.Reposition then lays them out. The index i is the clone's position in the
                // sorted order.
                StoreCoinRefillItem storeItem = UnityEngine.Object.Instantiate(storeItemPrefab);
                storeItem.transform.parent = grid.transform;
                storeItem.transform.localScale = Vector3.one;
                storeItem.transform.localPosition = Vector3.zero;
                storeItem.gameObject.SetActive(true);
                storeItem.PurchaseClickedEvent += new StoreCoinRefillItem.PurchaseDelegate(this.OnItemClicked);
                storeItem.Initialize(item, i);
            }
            grid.Reposition();
        }
    }

    public void SetRewardVideoAvailability(bool enabled, bool available)
    {
        StoreRewardItem.gameObject.SetActive(enabled);
        // The handler is removed first so repeated calls never subscribe twice. It is added back
        // only when a video is available.
        StoreRewardItem.RewardClickedEvent -= new StoreCoinRewardItem.RewardDelegate(OnRewardClick);
        if (StoreRewardItem.gameObject.activeSelf)
        {
            com.pellano.slingo.ServerConfig config = DataManager.Instance.serverConfig;
            // A missing key gives 0 reward coins, and a present value is converted with
            // Convert.ToInt32.
            int coins = !config.ContainsKey("ad.reward.coins") ? 0 : Convert.ToInt32(config["ad.reward.coins"]);
            StoreRewardItem.Initialize(available, coins);
            if (available)
            {
                StoreRewardItem.RewardClickedEvent += new StoreCoinRewardItem.RewardDelegate(OnRewardClick);
            }
        }
    }

    private void OnItemClicked(PurchaseItem item)
    {
        // With no subscriber, a click does nothing and the popup stays open.
        if (this.PurchaseClickedEvent != null)
        {
            AudioManager.instance.Play("GSKDialogPurchaseClick");
            this.PurchaseClickedEvent(item);
            StartCoroutine(base.Dismiss());
        }
    }

    private void OnRewardClick()
    {
        if (RewardClickedEvent != null)
        {
            RewardClickedEvent();
        }
    }

    public delegate void PurchaseClickedDelegate(PurchaseItem item);
    public delegate void RewardClickedDelegate();
}
