/*
 * Switches a bet button between its clickable look and its off look. Disable hides the on visuals,
 * shows OffState and turns off the collider.
 */
using UnityEngine;

public class BetButton : MonoBehaviour {
    // Reference to the non-clickable state.
    public Transform    OffState;
    
    // References to objects to disable while still clickable.
    public UILabel      LabelOn;
    public UISprite     BackgroundOn;
    public UISprite     CoinOn;
    
    public void Awake() {
        if(OffState != null) {
            OffState.gameObject.SetActive(false);
        }
    }

    public void Disable() {
        if(LabelOn != null) {
            LabelOn.gameObject.SetActive(false);
        }
        
        if(BackgroundOn != null) {
            BackgroundOn.gameObject.SetActive(false);
        }
        
        if(CoinOn != null) {
            CoinOn.gameObject.SetActive(false);
        }
        
        if(OffState != null) {
            OffState.gameObject.SetActive(true);
        }
        
        UIButton button = gameObject.GetComponent<UIButton>();

        if(button != null) {
            // With its collider off, the button no longer receives clicks; an object without a
            // UIButton keeps its collider.
            button.GetComponent<Collider>().enabled = false;
        }
    }
}
