/*
 * Fills one purchase option. It shows the price, shows the quantity as "x" followed by the count,
 * shows the coin or spinner icon to match the item's currency, and shows or hides the best-deal
 * banner. Its button then calls the given callback with the item.
 */
using System;
using UnityEngine;

public class PurchaseItemElement : MonoBehaviour
{
    public UIButton PurchaseButton;
    public UILabel PriceLabel;
    public UILabel QuantityLabel;
    public GameObject BestDealBanner;
    public GameObject CoinIcon;
    public GameObject SpinnerIcon;

    public void Initialize(PurchaseItem purchaseItem, Action<PurchaseItem> purchaseClickCallback, bool bestDeal)
    {
        // Each call to Initialize adds another click handler, and OnDestroy clears all of them.
        EventDelegate.Add(PurchaseButton.onClick, () =>
            {
                purchaseClickCallback(purchaseItem);
            });
        
        // The currency string is turned into the enum by name. A currency other than coins or
        // premium gold leaves both icons hidden.
        var powerupCostType = EnumUtils.FindByName<CurrencyType>(purchaseItem.costCurrencyType);

        CoinIcon.SetActive(powerupCostType == CurrencyType.COINS);
        SpinnerIcon.SetActive(powerupCostType == CurrencyType.PREMIUM_GOLD);

        PriceLabel.text = purchaseItem.cost.ToString();
        QuantityLabel.text = "x" + purchaseItem.PowerupQuantity;
        BestDealBanner.SetActive(bestDeal);
    }

    private void OnDestroy()
    {
        PurchaseButton.onClick.Clear();

    }
}
