/*
 * Heart store popup with an ask button and a refill button. Start sets the localized texts, hooks
 * both buttons and configures the base popup. OnDestroy clears all three events and unhooks the
 * buttons. The ask button raises AskClickedEvent and dismisses the popup. The refill button raises
 * ConfirmClickedEvent and leaves the popup open until OnHeartsPurchased raises
 * PurchaseCompleteEvent and dismisses it.
 */
using UnityEngine;

public class StoreHeartRefillPopup : BasePopup
{
    public UIButton askButton;
    public UILabel askButtonCaption;
    public UILabel askButtonLabel;
    public UIButton refillButton;
    public UILabel refillCaption;
    public UILabel refillLabel;
    public UILabel refillQuantityLabel;
    public UILabel title;
    private PurchaseItem item;
    public event ConfirmClickedDelegate ConfirmClickedEvent;
    public event AskClickedDelegate AskClickedEvent;
    public event PurchaseCompleteDelegate PurchaseCompleteEvent;

    private void Awake()
    {
        PopupType = DialogType.HEART_STORE;
    }

    private void Start()
    {
        this.title.text = Localization.Get("store_heart_refill_dialog_title");
        this.askButtonCaption.text = Localization.Get("store_heart_refill_ask_button_caption");
        this.askButtonLabel.text = Localization.Get("store_heart_refill_ask_button_label");
        this.refillCaption.text = Localization.Get("store_heart_refill_refill_button_caption");
        this.refillLabel.text = Localization.Get("store_heart_refill_refill_button_label");

        EventDelegate.Add(askButton.onClick, OnAskButtonClick);
        EventDelegate.Add(refillButton.onClick, OnRefillButtonClick);

        base.Configure();
    }

    private void OnDestroy()
    {
        // Clearing the events drops this popup's references to its subscribers.
        AskClickedEvent = null;
        ConfirmClickedEvent = null;
        PurchaseCompleteEvent = null;
        
        EventDelegate.Remove(askButton.onClick, OnAskButtonClick);
        EventDelegate.Remove(refillButton.onClick, OnRefillButtonClick);
    }

    public PurchaseItem GetSelectedItem()
    {
        return this.item;
    }

    public void SetPurchaseItems(PurchaseItem[] purchaseItems)
    {
        // A null or empty array leaves the previous item and label unchanged, so GetSelectedItem
        // can return null.
        if (purchaseItems != null && purchaseItems.Length > 0)
        {
            // Only the first item is used; any further entries are ignored.
            this.item = purchaseItems[0];
            // The cost is cast to int before display, which drops any fraction.
            this.refillQuantityLabel.text = ((int)item.cost).ToString();
        }
    }

    private void OnAskButtonClick()
    {
        if (AskClickedEvent != null)
        {
            AskClickedEvent(base.gameObject);
        }
        StartCoroutine(Dismiss());
    }

    private void OnRefillButtonClick()
    {
        // The popup stays open here; OnHeartsPurchased dismisses it once the purchase finishes.
        if (ConfirmClickedEvent != null)
        {
            ConfirmClickedEvent(base.gameObject);
        }
    }

    public void OnHeartsPurchased()
    {
        if (PurchaseCompleteEvent != null)
        {
            PurchaseCompleteEvent();
        }
        StartCoroutine(this.Dismiss());
    }

    public delegate void AskClickedDelegate(GameObject go);

    public delegate void ConfirmClickedDelegate(GameObject go);

    public delegate void PurchaseCompleteDelegate();
}
