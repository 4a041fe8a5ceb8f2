/*
 * Drives one powerup card in a store grid. Configure gets the SpriteLoader from the instantiated
 * prefab and resets it to PUP_NONE, then stores the player, powerup data and item, and shows the
 * item's sprite, premium backing and localized title. The lock, equip and disable setters each
 * toggle their own child state objects. A click on the purchase button is raised again as
 * PurchaseClickedEvent with the card itself. Listeners are added in Awake and removed in
 * OnDestroy. GetInstanceCount asks the player how many of this powerup are owned or marked for
 * purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.elrevia.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.player;

public class PowerupCardItem : MonoBehaviour
{    
    public GameObject ActiveState;	
	public GameObject SelectedState;
    public GameObject LockedState;	
    public GameObject InfoState;
    public GameObject DisabledState;
    
    public UIButton PurchaseButton;
    
    public UILabel NameLabel;
    
    public PrefabInstantiator PowerupSpriteLoaderContainer;

    private SpriteLoader PowerupSpriteLoader;

    public GameObject PremiumCardBacking;
    
    public GameObject FingerAnim;

	/// <summary>
	/// Locked can only be true for items that are not featured, and while it is true
	/// SetPurchaseItem does not swap the sprite.
	/// </summary>
	private bool Locked;
    private bool Disabled;
	
	private Player Player;
    private PurchaseItem PurchaseItem;
    private PowerupData PowerupData;
    
    public delegate void PurchaseClickedEventHandler(PowerupCardItem powerupEntry);
    public event PurchaseClickedEventHandler PurchaseClickedEvent;
    
    private bool DisplayInfo;

	public void Awake() 
	{
		SetEquipped(false);
		DisplayInfo = false;
        AddEventListeners();
	    if (FingerAnim != null)
	    {
	        FingerAnim.SetActive(false);
	    }
	}

    private void OnDestroy()
    {
        RemoveEventListeners();
    }

    public void Configure(PurchaseItem item, PowerupData data, Player player)
    {
        // The PrefabInstantiator's instance must already exist and carry a SpriteLoader. Setting
        // PUP_NONE first puts the loader into a neutral state before the item's own state is
        // applied.
        PowerupSpriteLoader = PowerupSpriteLoaderContainer.Instance.GetComponent<SpriteLoader>();
        PowerupSpriteLoader.OnChangeState(PowerupType.PUP_NONE.ToString());
        Player = player;
        PowerupData = data;        
        SetPurchaseItem(item);

        if (NameLabel != null)
        {
            // The key is the item's description in lower case plus _title, and the result is
            // upper-cased; for example, a description of Bomb looks up bomb_title.
            NameLabel.text = Localization.Get(PurchaseItem.description.ToString().ToLower() + "_title").ToUpper();
        }
    }
    
    private void SetPurchaseItem(PurchaseItem item)
    {
        PurchaseItem = item;

	    if (!Locked)
	    {
            PowerupSpriteLoader.OnChangeState(item.description);
	    }
        
        if (PremiumCardBacking != null)
        {
            PremiumCardBacking.SetActive(item.premium);
        }
    }

    public void SetLocked(bool locked)
    {
        // This reads PurchaseItem, so it has to be called after Configure. Featured items never
        // lock: SetLocked(true) on a featured item leaves Locked false and keeps ActiveState
        // shown.
        Locked = !PurchaseItem.featured && locked;
        LockedState.SetActive(Locked);
        ActiveState.SetActive(!Locked);
        PurchaseButton.enabled = !Locked;
    }
    
	public void SetEquipped(bool equipped)
	{
		SelectedState.SetActive(equipped);
	}
    

    public void SetDisabled(bool disabled)
    {
        Disabled = disabled;
        if (DisabledState != null)
        {
            DisabledState.SetActive(disabled);
        }
        if (PurchaseButton != null)
        {
            // This sets the button's isEnabled, whereas SetLocked toggles the component's enabled
            // flag instead.
            PurchaseButton.isEnabled = !disabled;
        }
    }

    public bool GetLocked()
    {
        return Locked;
    }

    public int GetInstanceCount()
    {
        return Player.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData);
    }
    
    public PurchaseItem GetPurchaseItem()
    {
        return PurchaseItem;
    }

    public PowerupData GetPowerUpData()
    {
        return PowerupData;
    }

    //---------------
    //Event Handling

    private void AddEventListeners()
    {        
        EventDelegate.Add(PurchaseButton.onClick, OnPurchaseButtonClick);
    }

    private void RemoveEventListeners()
    {
        EventDelegate.Remove(PurchaseButton.onClick, OnPurchaseButtonClick);
    }

    private void OnPurchaseButtonClick()
    {
        if (PurchaseClickedEvent != null)
        {
            PurchaseClickedEvent(this);
        }
    }

    private void OnInfoButtonClick()
    {
        AudioManager.instance.Play("GSKGenericClick");

        DisplayInfo = !DisplayInfo;
        InfoState.SetActive(DisplayInfo);
    }
}
