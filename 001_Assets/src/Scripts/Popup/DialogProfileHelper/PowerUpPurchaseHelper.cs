/*
 * Wires a powerup purchase popup's close button to its OnClose at priority 2. It also defines the
 * data object that carries a powerup type and store id into such a popup.
 */
using UnityEngine;

public class PowerupPurchaseHelper : AbstractDialogHelper {

    private PowerupPurchasePopup Popup;
	
    public PowerupPurchaseHelper() 
	    : base()
	{
	    priority = 2;
	}
	
	protected override void AddEventListeners()
	{
		if(dialog != null)
		{
            Popup = dialog.GetComponent<PowerupPurchasePopup>();
			if(Popup != null)
			{
                EventDelegate.Add(Popup.closeButton.onClick, Popup.OnClose);
			}
		}
	}

	protected override void RemoveEventListeners()
	{
        // Uses the Popup cached by AddEventListeners, so it relies on that method having found
        // one.
        EventDelegate.Remove(Popup.closeButton.onClick, Popup.OnClose);
    }
}

class PowerupPurchasePopupData : IPopupData
{
    public PowerupPurchasePopupData(PowerupType powerupType, string storeId)
    {
        PowerupType = powerupType;
        StoreId = storeId;
    }
    
    public PowerupType PowerupType { get; private set; }
    public string StoreId { get; private set; }
}
