/*
 * Keeps the icons bound to the level's powerups, so that taps can be routed and Destroy can unhook
 * them later. Initialize walks every PowerupIconGame child, hides each one with no matching
 * powerup and subscribes the others. OnIconClick then chooses cancel, begin or a purchase popup
 * from the state of the tapped icon's powerup. Destroy removes each subscription, plays the exit
 * tween and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;

//--------------------------------------------------------------------------------------------------------------
/// <summary>
/// The in-game powerup bar: binds each powerup icon under it (by its PowerupType) to the level's powerup of that type;
/// a tap begins the powerup, cancels it while it runs, or offers it in the store when the player has none.
/// </summary>
public class PowerupController : MonoBehaviour
{
    private const string GAME_STORE_ID = "power_up_store_mobile_game";

    /// <summary>
    /// Holds only the icons that got a powerup; hidden icons are never added, so lookups and
    /// Destroy touch only bound icons.
    /// </summary>
    private List<PowerupIconGame> icons = new List<PowerupIconGame>();

    //--------------------------------------------------------------------------------------------------------------
    public void Initialize( List<Powerup> powerups )
    {
        // The true argument includes inactive children, so an icon that starts hidden can still be
        // matched and shown.
        foreach( PowerupIconGame icon in GetComponentsInChildren<PowerupIconGame>( true ) )
        {
            // Find returns the first powerup of the type, so with duplicates only the first is
            // bound; with none the icon is hidden.
            Powerup powerup = powerups.Find( p => p.Type == icon.PowerupType );
            if( powerup == null )
            {
                icon.gameObject.SetActive( false );
                continue;
            }

            icon.gameObject.SetActive( true );
            icon.Initialize( powerup );
            icon.ClickEvent += OnIconClick;
            icon.PlayEnterTween();
            icons.Add( icon );
        }
    }

    public PowerupIconGame GetPowerupIcon( PowerupType powerupType )
    {
        // Null when no bound icon has that type, which includes icons hidden for lack of a
        // powerup.
        return icons.Find( icon => icon.PowerupType == powerupType );
    }

    public void Destroy()
    {
        foreach( PowerupIconGame icon in icons )
        {
            icon.ClickEvent -= OnIconClick;
            icon.PlayExitTween();
            icon.Destroy();
        }
        icons.Clear();
    }

    //--------------------------------------------------------------------------------------------------------------
    private void OnIconClick( PowerupIcon powerupIcon )
    {
        Powerup powerup = ( (PowerupIconGame)powerupIcon ).Powerup;

        // The branches are checked in order: an active powerup is only ever cancelled, never begun
        // again or bought, and an active one that is already consumed ignores the tap.
        if( powerup.isActive() )
        {
            if( !powerup.IsConsumed() )
            {
                powerup.Cancel();
            }
        }
        else if( powerup.InstanceCount > 0 && powerup.IsUseable() )
        {
            // Runs only with stock left and while usable; otherwise the tap falls through to the
            // purchase offer.
            powerup.Begin();
        }
        else if( powerup.IsPurchasable() )
        {
            // The popup gets the powerup type and the in-game store id to offer it from.
            EventDispatcher.TriggerEvent( new CreatePopupEvent( DialogType.POWERUP_PURCHASING, new PowerupPurchasePopupData( powerup.Type, GAME_STORE_ID ) ) );
        }
    }
}
