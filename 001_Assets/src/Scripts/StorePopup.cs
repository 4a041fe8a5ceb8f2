/*
 * Fills a store popup with the items of the "default_mobile" store, cheapest first, each shown as
 * an active clone of a hidden template placed in a grid and labelled with the billing library's
 * localized price where a billing entry matches its external id. Clicks on clones come back
 * through OnItemClicked, which passes one purchase to subscribers of PurchaseClickedEvent and
 * starts the popup's dismissal. The purchaseClicksEnabled flag gates this, and closing clears it
 * and raises a purchase-cancelled event.
 */
using System;
using UnityEngine;

public class StorePopup : BasePopup
{
    [SerializeField]
    public UIGrid grid;

    [SerializeField]
    public StoreItem storeItemPrefab;

    [SerializeField]
    public UILabel ErrorMessage;

    /// <summary>
    /// Set only after Start fills the grid without a null reference; cleared by the first forwarded
    /// click and by OnClose, so later clicks do nothing.
    /// </summary>
    private bool purchaseClicksEnabled;

    public delegate void PurchaseClickedDelegate(PurchaseItem item);

    public event PurchaseClickedDelegate PurchaseClickedEvent;

    void Awake()
    {
        if (ErrorMessage != null)
        {
            ErrorMessage.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        if (grid != null && storeItemPrefab != null)
        {
            // The template is moved out from under the grid and hidden, so it is not among the
            // grid's children that OnDestroy finds.
            storeItemPrefab.transform.parent = grid.transform.parent;
            storeItemPrefab.gameObject.SetActive(false);
        }

        Store store = PurchaseManager.instance.GetStoreById("default_mobile");

        if (store != null)
        {
            // Get the store items and sort from least expensive to more expensive
            PurchaseItem[] items = store.GetItems();
            // Ascending by cost, so an item costing 5 comes before one costing 10.
            Array.Sort(items,
                          delegate (PurchaseItem item1, PurchaseItem item2)
                          {
                              return item1.cost.CompareTo(item2.cost);
                          });

            if (Unibiller.Initialised && items != null && items.Length > 0)
            {
                try
                {
                    PurchasableItem[] billingItems = Unibiller.AllConsumablePurchasableItems;
                    int billingItemLength = billingItems.Length;
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Every store item gets a clone, even one with no matching billing entry,
                        // in which case Initialize is never called for it.
                        StoreItem storeItem = Instantiate(storeItemPrefab) as StoreItem;
                        storeItem.PurchaseClickedEvent += OnItemClicked;

                        storeItem.transform.parent = grid.transform;
                        storeItem.transform.localScale = Vector3.one;
                        storeItem.transform.localPosition = Vector3.zero;
                        storeItem.gameObject.SetActive(true);

                        PurchaseItem item = items[i];
                        string billingItemId = item.externalId;

                        // match the store item with its billing ids
                        for (int j = 0; j < billingItemLength; j++)
                        {
                            PurchasableItem itemBillingInfo = billingItems[j];

                            // The break below means only the first billing entry with a matching
                            // id is used.
                            if (itemBillingInfo != null && itemBillingInfo.Id == billingItemId)
                            {
                                if (itemBillingInfo.localizedPriceString != null)
                                {
                                    storeItem.Initialize(item, itemBillingInfo.localizedPriceString, i);
                                }
                                else
                                {
                                    // Used when the billing entry has no localized price string.
                                    storeItem.Initialize(item, i);
                                }

                                break;
                            }
                        }
                    }

                    grid.Reposition();
                    purchaseClicksEnabled = true;
                }
                catch (NullReferenceException)
                {
                    grid.gameObject.SetActive(false);
                    ErrorMessage.gameObject.SetActive(true);
                    ErrorMessage.text = Localization.Get("store_spinners_dialog_error");
                }

                // This analytics event is sent whether or not the build above failed.
                if (NetworkWrapper.Instance.IsOnline)
                {
                    com.pellano.slingo.analytics.DrareVanManager.Instance.UiEvent("default_store_open");
                }
            }
        }
        // Called even when no store is found.
        Configure();
    }

    void OnDestroy()
    {
        StoreItem[] storeItems = grid.GetComponentsInChildren<StoreItem>();
        for (int i = 0, length = storeItems.Length; i < length; i++)
        {
            // Unhooks the clones found under the grid.
            storeItems[i].PurchaseClickedEvent -= OnItemClicked;
        }
    }

    private void OnItemClicked(PurchaseItem item)
    {
        if (purchaseClicksEnabled && PurchaseClickedEvent != null)
        {
            AudioManager.instance.Play("GSKDialogPurchaseClick");
            // Cleared before the event is raised, so further clicks during the dismissal are
            // ignored.
            purchaseClicksEnabled = false;
            PurchaseClickedEvent(item);
            StartCoroutine(Dismiss());
        }
    }

    public override void OnClose()
    {
        if (NetworkWrapper.Instance.IsOnline)
        {
            com.pellano.slingo.analytics.DrareVanManager.Instance.UiEvent("default_store_close");
        }
        com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.PurchaseCancelledEvent());
        purchaseClicksEnabled = false;
        base.OnClose();
    }
}
