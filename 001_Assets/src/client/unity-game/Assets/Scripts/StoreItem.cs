/*
 * A store row for a purchase. Both Initialize overloads store the PurchaseItem, fill the name and
 * price labels, show a spinner icon picked from the row position, and hide the best-value and
 * most-popular markers. OnBuyClick passes the stored item to listeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour 
{
	public UILabel nameLabel;
	public UILabel priceLabel;
	public List<UISprite> spinnerIcons;
    public GameObject bestValue;
    public GameObject mostPopular;

	public delegate void PurchaseDelegate(PurchaseItem item);
	
	public event PurchaseDelegate PurchaseClickedEvent;
	
	private PurchaseItem item;

	
	public void Initialize(PurchaseItem item, int position)
	{
		this.item = item;
		
		nameLabel.text = this.item.name;
		// This overload builds the price from a dollar sign and the raw cost. The other overload
		// takes a ready-made price string.
		priceLabel.text = "$" + this.item.cost;

		determineIcon(position);
        bestValue.SetActive(false);
        mostPopular.SetActive(false);
	}
	
	
	public void Initialize(PurchaseItem item, string priceString, int position)
	{
		this.item = item;
		
		nameLabel.text = this.item.name;
		priceLabel.text = priceString;

		determineIcon(position);
        bestValue.SetActive(false);
        mostPopular.SetActive(false);
    }
	
	private void determineIcon(int position)
	{
	    if (position <= spinnerIcons.Count)
	    {
	        var index = getIconIndex(position);

	        if (index > -1)
	        {
	            var icon = spinnerIcons[index];

	            // A null entry in the list is skipped.
	            if (icon != null)
	            {
	                icon.gameObject.SetActive(true);
	            }
	        }
	    }
	}

    /// <summary>
    /// Reverses positions 0–4 onto indexes 4–0, so position 1 gives icon 3. Any other position
    /// returns -1 and shows no icon.
    /// </summary>
    private int getIconIndex(int positionIndex)
    {
        var retValue = -1;

        switch (positionIndex)
        {
            case 0:
                retValue = 4;
                break;
            case 1:
                retValue = 3;
                break;
            case 2:
                retValue = 2;
                break;
            case 3:
                retValue = 1;
                break;
            case 4:
                retValue = 0;
                break;
        }

        return retValue;
    }
	
	public void OnBuyClick()
	{
		if(PurchaseClickedEvent != null) PurchaseClickedEvent(item);
	}
}
