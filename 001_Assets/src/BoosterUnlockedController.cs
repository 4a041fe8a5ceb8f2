/*
 * Booster-unlocked popup. Configure builds the caption from localization keys derived from the
 * powerup type and caches the Animator from animParent; AnimateUnlockSequence needs that Animator,
 * so Configure must come first. Dismiss pops the popup at once, with no fade, no OnFadeOutComplete
 * and no DialogFinishedEvent.
 */
using UnityEngine;
using System.Collections;
using com.pellano.elrevia;
using com.pellano.slingo.events;
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using com.pellano.slingo.ui.popups;

public class BoosterUnlockedController : OpenGraphSharePopup
{
    //---------------------------------------------------==
    // Properties (Assets)
    //---------------------------------------------------==
    
    public UILabel Caption;
    public GameObject scrim;
    public GameObject animParent;
    
    //---------------------------------------------------==
    // Properties (Settings)
    //---------------------------------------------------==

    public static string PrefabPath = "Prefabs/Popups/BoosterUnlocked";
    
    //---------------------------------------------------==
    // Private Properties (Data)
    //---------------------------------------------------==
    
    private Animator dialogAnimator;
    private PowerupData powerupData;
    
    public void Configure(PowerupData data)
    {
        powerupData = data;
        
        if (powerupData != null)
        {
            // The lowercased type name prefixes the keys, giving "<name>_title" and
            // "<name>_caption".
            string powerup = data.Type.ToString().ToLower();
            Caption.text = Localization.Get(powerup + "_title") + " unlocked!" + "\n" +
                       Localization.Get(powerup + "_caption");
        }

        // Cached even when data is null, so the animation can still play with the caption
        // unchanged.
        dialogAnimator = animParent.GetComponent<Animator>();
    }

    public void AnimateUnlockSequence()
    {
        dialogAnimator.Play("PUPUnlockStep1");
    }
    
    protected override IEnumerator Dismiss()
    {
        PopupManager.Instance.RequestPop(gameObject, true);
        yield break;
    }
}
