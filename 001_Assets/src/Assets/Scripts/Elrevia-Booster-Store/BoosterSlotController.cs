/*
 * Fills one booster-store slot from a single inventory powerup entry. Configure stores the entry
 * and looks up the matching config entry by its type. If either is missing, it destroys the price,
 * quantity, buy button and quantity background objects and shows the locked icon. Otherwise
 * SyncData writes the quantity and icon and raises a player-stats-changed event.
 */
using System;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.ui.popups;
using System.Collections.Generic;
using Facebook.Unity;
using com.pellano.slingo.events;
using com.pellano.slingo.log;

public class BoosterSlotController : MonoBehaviour
{
    //---------------------------------------------------==
    // Properties (Assets)
    //---------------------------------------------------==
    
    public UILabel priceLabel;
    public UILabel quantityLabel;
    
    public UIButton buyButton;
    public UISprite quantityBackground;
    
    public SpriteLoader iconLoader;
    
    //---------------------------------------------------==
    // Properties (Data)
    //---------------------------------------------------==
    
    private PowerupData inventoryPowerup;    // The relevant powerup entry from the player's inventory
    /// <summary>
    /// Stays null when the config dictionary has no key for the inventory entry's type, and that
    /// null sends Configure down the locked path.
    /// </summary>
    private PowerupData powerupData;         // All powerup data

    // The maximum number of times we can purchase a given powerup
    private const int maxPurchases = 5;

    public void Configure(PowerupData inventoryPowerup)
    {
        this.inventoryPowerup = inventoryPowerup;
        // Config powerups are keyed by type, so one inventory entry maps to at most one config
        // entry.
        Dictionary<PowerupType, PowerupData> allPowerupData = DataManager.Instance.GetSlingoConfig().Powerups;
        
        // get the relevant powerup data (for pricing, description, etc.)
        if(this.inventoryPowerup != null && allPowerupData.ContainsKey(inventoryPowerup.Type))
        {
            powerupData = allPowerupData[inventoryPowerup.Type];
        }

        // Configure UI objects
        
        if(this.inventoryPowerup == null || powerupData == null)
        {
            // The objects are destroyed, not hidden, so a locked slot keeps only its icon.
            Destroy(priceLabel.gameObject);
            Destroy(quantityLabel.gameObject);
            Destroy(buyButton.gameObject);
            Destroy(quantityBackground.gameObject);
            iconLoader.OnChangeState(PowerupType.PUP_LOCKED.ToString());
            return;
        }
        
        SyncData();
    }

    /// <summary>
    /// Call only after Configure took the unlocked path: this reads inventoryPowerup and
    /// quantityLabel, and the locked path leaves the first null or destroys the second.
    /// </summary>
    public void SyncData()
    {
        quantityLabel.text = inventoryPowerup.Quantity.ToString();

        Debug.Log(inventoryPowerup.Type.ToString());
        iconLoader.OnChangeState(inventoryPowerup.Type.ToString());

        // No reward type and a null payload, so listeners just refresh the player stats display.
        EventDispatcher.TriggerEvent(
            new PlayerStatsChangedEvent(CollectRewardType.None, null));
    }
    
    public void OnBuy()
    {
    }
    
    public void OnCancelledSignIn()
    {
        
    }
}
