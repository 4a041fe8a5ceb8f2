/*
 * Popup for buying one powerup type. Configure sets the text and sprite, then builds one purchase
 * element per store item whose description matches the powerup type, and flags the cheapest price
 * per unit. A click creates a PurchasePowerupAction. If the player can afford it, the action runs
 * at once; otherwise it is queued with the PurchaseManager and a coin or spinner store is opened.
 * While that store is open, the popup listens for purchase-complete and cancel events and rechecks
 * the balance after each purchase. Once the action completes, an inventory event is raised and the
 * popup pops itself.
 */
using com.pellano.slingo.events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerupPurchasePopup : BasePopup
{

    public UILabel TitleLabel;
    public UILabel DescriptionLabel;
    public UISprite PowerupSprite;
    public List<PurchaseItemElement> PurchaseItemElements;

    private PurchasePowerupAction purchaseAction;

    private void Awake()
    {
        // Declares which popup data type this popup takes; Configure casts its argument to this
        // type.
        this.PopupDataType = typeof(PowerupPurchasePopupData);
    }

    public override void Configure(IPopupData popupData)
    {
        base.Configure();

        var data = (PowerupPurchasePopupData) popupData;

        // For example, a value PUP_X becomes "pup_x", which gives the keys "pup_x_title" and
        // "pup_x_caption".
        var powerupSocialName = data.PowerupType.ToString().ToLower();
        TitleLabel.text = Localization.Get(powerupSocialName + "_title");
        DescriptionLabel.text = Localization.Get(powerupSocialName + "_caption");

        // The premium fireworks box uses sprite index 5, and every other powerup uses index 0.
        int spriteIndex = data.PowerupType == PowerupType.PUP_FIREWORKS_BOX_PREMIUM ? 5 : 0;
        PowerupSprite.spriteName = PowerupUtils.GetSpriteName(data.PowerupType, spriteIndex);
        CreateStoreItems(data.PowerupType, data.StoreId);
    }

    private void CreateStoreItems(PowerupType powerupType, string storeId)
    {
        // If the store lookup returns null, no purchase elements are initialized.
        Store store = PurchaseManager.instance.GetStoreById(storeId);
        if (store != null)
        {
            PurchaseItem[] purchaseItems = store.GetItems();
            string powerupTypeString = powerupType.ToString();
            // Store items belong to this popup when their description equals the enum name of the
            // powerup type.
            List<PurchaseItem> purchaseItemsFiltered = purchaseItems.Where(purchaseItem => purchaseItem.description == powerupTypeString).ToList();
            int loop = 0;
            float cheapestPerItemCost = float.MaxValue;
            int cheapestPerItemCostIndex = 0;

            for (loop = 0; loop < purchaseItemsFiltered.Count; ++loop)
            {
                // The price per unit is cost divided by quantity. Because the comparison is <=, a
                // tie goes to the later item. For example, 100 for 5 and 200 for 10 both cost 20
                // each, so index 1 becomes the best deal.
                var perItemCost = purchaseItemsFiltered[loop].cost / purchaseItemsFiltered[loop].PowerupQuantity;
                if (perItemCost <= cheapestPerItemCost)
                {
                    cheapestPerItemCost = perItemCost;
                    cheapestPerItemCostIndex = loop;
                }
            }
            
            // Elements are filled by position, so PurchaseItemElements needs at least as many
            // entries as there are matching items; any extra elements stay uninitialized.
            for(loop = 0; loop < purchaseItemsFiltered.Count; ++loop)
            {
                var bestDeal = loop == cheapestPerItemCostIndex;
                PurchaseItemElements[loop].Initialize(purchaseItemsFiltered[loop], AttemptPurchase, bestDeal);
            }
        }
    }

    private void AttemptPurchase(PurchaseItem purchaseItem)
    {
        var currentPlayer = DataManager.Instance.GetCurrentPlayer();

        purchaseAction = new PurchasePowerupAction();
        purchaseAction.PurchaseActionCompleteEvent += OnPurchasePowerupActionExecuted;
        purchaseAction.Initialize(purchaseItem);

        // The affordability check adds the cost of purchases already pending in the same currency.
        // For example, with 500 coins, 300 pending and an item at 250, 500 < 550, so the action is
        // queued and the coin store opens.
        if (purchaseItem.costCurrencyType == CurrencyType.COINS.ToString() && (currentPlayer.Coins < (currentPlayer.GetPowerupsToPurchaseCost(CurrencyType.COINS) + purchaseItem.cost)))
        {
            PurchaseManager.instance.AddPurchaseAction(purchaseAction);
            AudioManager.instance.Play("GSKPwrupNullClick");
            DisplayCoinStore();
        }
        else if (purchaseItem.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString() && (currentPlayer.PremiumGold < (currentPlayer.GetPowerupsToPurchaseCost(CurrencyType.PREMIUM_GOLD) + purchaseItem.cost)))
        {
            AudioManager.instance.Play("GSKPwrupNullClick");
            // When the spinner store can't be used, the action is not queued and a not-online
            // dialog is shown instead.
            if (PurchaseManager.instance.IsAbleToUseGoldenSpinnerStore())
            {
                PurchaseManager.instance.AddPurchaseAction(purchaseAction);
                DisplaySpinnerStore();
            }
            else
            {
                PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
            }
        }
        else
        {
            // The balance is enough, so the action runs now, and its completion event calls
            // OnPurchasePowerupActionExecuted.
            purchaseAction.Execute();
        }
    }

    private void OnPurchasePowerupActionExecuted(PurchaseItem item)
    {
        // The handler unsubscribes first, so it runs once per action.
        purchaseAction.PurchaseActionCompleteEvent -= OnPurchasePowerupActionExecuted;
        // The powerup type is recovered from the item description, matching the filter used in
        // CreateStoreItems.
        var powerupType = EnumUtils.FindByName<PowerupType>(item.description);
        EventDispatcher.TriggerEvent(new PurchaseInventoryLocalEvent(powerupType, item.PowerupQuantity));
        PopupManager.Instance.RequestPop(gameObject, true);
        AudioManager.instance.Play("GSKConversionClick");
        AudioManager.instance.Play("GSKPwrupAddToSlot");
    }

    private void DisplayCoinStore()
    {
        PopupManager.Instance.RequestPushDialog(DialogType.COIN_STORE);
        // Both listeners are added each time a store opens. The cancel handler removes both of
        // them, and so does the complete handler when the store type matches the item's currency.
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, this.OnCurrencyStoreCancel);
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, this.OnStorePurchase);
    }

    private void DisplaySpinnerStore()
    {
        PopupManager.Instance.RequestPushDialog(DialogType.STORE);
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, this.OnCurrencyStoreCancel);
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, this.OnStorePurchase);
    }

    private void OnCurrencyStoreCancel(IEvent evt)
    {
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, this.OnCurrencyStoreCancel);
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, this.OnStorePurchase);
        // Cancelling the store also clears the PurchaseManager's queued purchase actions.
        PurchaseManager.instance.ClearPurchaseActions();
    }

    private void OnStorePurchase(IEvent evt)
    {
        var currentPlayer = DataManager.Instance.GetCurrentPlayer();

        var itemType = this.purchaseAction.GetItem();

        // When the current action has no item, the event is ignored and both listeners stay
        // registered.
        if (itemType == null)
        {
            return;
        }

        var purchaseCompleteEvent = (PurchaseCompleteEvent) evt;
        // A premium-store purchase only counts for an item priced in gold, and a non-premium
        // purchase only for an item priced in coins. Any other completion leaves the listeners in
        // place.
        if (purchaseCompleteEvent.StoreType == "premiumStores" && itemType.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString())
        {
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, this.OnCurrencyStoreCancel);
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, this.OnStorePurchase);
            
            // If the new balance still falls short, the spinner store opens again and its
            // listeners are re-added. Otherwise every queued action runs, including the one queued
            // by AttemptPurchase.
            if (currentPlayer.PremiumGold < currentPlayer.GetPowerupsToPurchaseCost(CurrencyType.PREMIUM_GOLD) + itemType.cost)
            {
                AudioManager.instance.Play("GSKPwrupNullClick");
                DisplaySpinnerStore();
            }
            else
            {
                PurchaseManager.instance.ExecutePurchaseActionStack();
            }
        }

        if (purchaseCompleteEvent.StoreType == "nonPremiumStores" && itemType.costCurrencyType == CurrencyType.COINS.ToString())
        {
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, this.OnCurrencyStoreCancel);
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, this.OnStorePurchase);

            // This is the same recheck for coins: a coin shortfall reopens the coin store, and
            // otherwise the queued actions run.
            if (currentPlayer.Coins < (currentPlayer.GetPowerupsToPurchaseCost(CurrencyType.COINS) + itemType.cost))
            {
                AudioManager.instance.Play("GSKPwrupNullClick");
                DisplayCoinStore();
            }
            else
            {
                PurchaseManager.instance.ExecutePurchaseActionStack();
            }
        }
    }

}
