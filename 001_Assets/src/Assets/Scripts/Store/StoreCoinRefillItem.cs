/*
 * A store row for a coin refill offer. Awake hides every coin icon, then Initialize fills the
 * labels from a PurchaseItem and shows the one icon chosen by order. OnBuyClick hands the stored
 * item to listeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StoreCoinRefillItem : MonoBehaviour 
{
	public List<UISprite> coinIcons;
	public UILabel nameLabel;
	public UILabel priceLabel;

    public delegate void PurchaseDelegate(PurchaseItem item);

    public event PurchaseDelegate PurchaseClickedEvent;

    private void Awake()
    {
        foreach(var icon in coinIcons) icon.gameObject.SetActive(false);
    }

    private PurchaseItem item;

    public void Initialize(PurchaseItem item, int order)
	{
		this.item = item;

        nameLabel.text = StringUtils.Substitute(Localization.Get("store_coin_refill_item_quantity"), string.Format("{0:n0}", this.item.baseAmount));
		priceLabel.text = string.Format("{0:n0}", this.item.cost);

	    // An order outside the icon list leaves every icon hidden.
	    if (order >= 0 && order < coinIcons.Count)
	    {
	        var icon = coinIcons[order];

            if(icon!=null) icon.gameObject.SetActive(true);
	    }
	}

    public void OnBuyClick()
    {
        if(PurchaseClickedEvent != null) PurchaseClickedEvent(item);
    }
}
