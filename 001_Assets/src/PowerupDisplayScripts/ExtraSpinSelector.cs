/*
 * Shows one purchasable extra-spin option. Configure stores the item and writes its cost into
 * CostLabel, and a click on the sibling UIButton is raised again as PurchaseClickedEvent, carrying
 * this selector. Listeners read the item back through GetPurchaseItem and set the overlay and
 * button state.
 */
using UnityEngine;

public class ExtraSpinSelector : MonoBehaviour
{ 
    public UILabel CostLabel;
    public GameObject SelectedOverlay;
    private UIButton PurchaseButton;
    private PurchaseItem PurchaseItem;
    
    public delegate void PurchaseClickedEventHandler(ExtraSpinSelector selector);
    public event PurchaseClickedEventHandler PurchaseClickedEvent;
    
    private void Awake()
    {   
        // The UIButton must sit on the same GameObject, because Awake fetches it from there before
        // wiring its click.
        PurchaseButton = GetComponent<UIButton>();
        SetEquipped(false);
        EventDelegate.Add(PurchaseButton.onClick, OnPurchaseButtonClicked);
    }

    public void Configure(PurchaseItem purchaseItem, com.pellano.slingo.player.Player player)
    {
        SetPurchaseItem(purchaseItem); 
    }

    public PurchaseItem GetPurchaseItem()
    {
        return PurchaseItem;
    }

    public void SetEquipped(bool equipped)
    {
        SelectedOverlay.SetActive(equipped);
    }

    private void SetPurchaseItem(PurchaseItem item)
    {
        PurchaseItem = item;
        
        // N0 groups digits and drops decimals, so under an en-US culture a cost of 12500 shows as
        // 12,500.
        CostLabel.text = string.Format("{0:N0}", PurchaseItem.cost);
    }

    private void OnPurchaseButtonClicked()
    {
        // The event is raised only when at least one listener is subscribed.
        if (PurchaseClickedEvent != null)
        {
            PurchaseClickedEvent(this);
        }
    }

    public void SetEnabled(bool enabled)
    {
        PurchaseButton.isEnabled = enabled;   
    }
}
