/*
 * Popup for choosing how many units of a power-up to buy. Configure stores the item, power-up data
 * and player, fills the labels and hooks the up, down and buy buttons. The counter starts at zero,
 * and each change refreshes the count and total cost. Buy raises BuyClickedEvent with this
 * controller, so a listener can read GetPurchaseItem and GetPurchaseItemCount, then closes and
 * unhooks the buttons.
 */
using System;
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using UnityEngine;

public class StorePowerupPurchaseController : BasePopup
{
    public delegate void BuyClickedEventHandler(StorePowerupPurchaseController controller);

    public static string prefabPath = "Prefabs/Popups/PowerUpDialog2";

    public UILabel Title;

    public UILabel Caption;

    public UILabel CostPerUnit;

    public UILabel Counter;

    public UILabel TotalCostLabel;

    public UILabel BuyButtonLabel;

    public UIButton BuyButton;

    public UIButton CounterUp;

    public UIButton CounterDown;

    public SpriteLoader Icon;

    /// <summary>
    /// Units chosen. Awake sets it to zero, Configure does not reset it, and OnCounterDown keeps it
    /// at zero or above.
    /// </summary>
    private int Instances;

    private PurchaseItem PurchaseItem;

    private PowerupData PowerupData;

    private Player Player;

    public event BuyClickedEventHandler BuyClickedEvent;

    private void Awake()
    {
        Instances = 0;
    }

    private void OnDestroy()
    {
        RemoveStoreEventListeners();
    }

    public void Configure(PurchaseItem item, PowerupData data, Player player)
    {
        PurchaseItem = item;
        PowerupData = data;
        Player = player;
        Counter.text = Instances.ToString();
        Title.text = Localization.Localize(PowerupData.Type.ToString().ToLower() + "_title");
        Caption.text = Localization.Localize(PowerupData.Type.ToString().ToLower() + "_caption");
        BuyButtonLabel.text = Localization.Localize("store_powerup_dialog_buy_button_label");
        // N0 adds group separators and no decimals by the current culture, e.g. 1500 shows as
        // "1,500".
        CostPerUnit.text = string.Format("{0:N0}", item.cost);
        TotalCostLabel.text = string.Format("{0:N0}", item.cost * Instances);
        Icon.OnChangeState(PowerupData.Type.ToString());
        AddStoreEventListeners();
    }

    public PurchaseItem GetPurchaseItem()
    {
        return PurchaseItem;
    }

    public int GetPurchaseItemCount()
    {
        return Instances;
    }

    private void AddStoreEventListeners()
    {
        EventDelegate.Add(CounterUp.onClick, OnCounterUp);
        EventDelegate.Add(CounterDown.onClick, OnCounterDown);
        EventDelegate.Add(BuyButton.onClick, OnBuyButtonClick);
    }

    private void RemoveStoreEventListeners()
    {
        EventDelegate.Remove(CounterUp.onClick, OnCounterUp);
        EventDelegate.Remove(CounterDown.onClick, OnCounterDown);
        EventDelegate.Remove(BuyButton.onClick, OnBuyButtonClick);
    }

    private void OnBuyButtonClick()
    {
        // The sound and event happen only when something is subscribed; the popup closes either
        // way.
        if (this.BuyClickedEvent != null)
        {
            AudioManager.instance.Play("GSKPwrupPurchaseClick");
            this.BuyClickedEvent(this);
        }
        OnClose();
        RemoveStoreEventListeners();
    }

    private void OnCounterUp()
    {
        bool flag = true;
        int powerupInstanceCountOwnedAndMarkedForPurchaseViaType = Player.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData);
        // Increments are refused once the player owns or has marked for purchase at least one of
        // this power-up.
        if (powerupInstanceCountOwnedAndMarkedForPurchaseViaType >= 1)
        {
            flag = false;
        }
        else if (Player.Coins < PurchaseItem.cost * (Instances + 1))
        {
            flag = false;
            PopupManager.Instance.RequestPushDialog(DialogType.GET_MORE_COINS);
        }

        if (flag)
        {
            Instances++;
            Counter.text = Instances.ToString();
            TotalCostLabel.text = string.Format("{0:N0}", PurchaseItem.cost * Instances);
        }
    }

    private void OnCounterDown()
    {
        if (Instances > 0)
        {
            Instances--;
            Counter.text = Instances.ToString();
            TotalCostLabel.text = string.Format("{0:N0}", PurchaseItem.cost * Instances);
        }
    }
}
