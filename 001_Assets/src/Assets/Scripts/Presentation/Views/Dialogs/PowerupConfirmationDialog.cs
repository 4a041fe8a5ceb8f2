/*
 * Shows a confirmation popup for one purchase item: Configure fills the title, caption, price and
 * currency icon, and Show and Hide toggle the popup. While a tutorial is on, Show disables the
 * close controls and shows a finger hint, and Hide reverses that. The scrim and the X button both
 * call Hide.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupConfirmationDialog : MonoBehaviour {

    public UILabel TitleLabel;
    public UILabel DescriptionLabel;
    public UIButton PurchaseButton;
    public UILabel PurchaseButtonLabel;
    public UILabel PurchaseButtonLabelWide;
    public GameObject CoinIcon;
    public GameObject SpinnerIcon;
    public GameObject FingerAnim;
    public UIButton Scrim;
    public UIButton XButton;
    public PrefabInstantiator SpriteLoaderInstantiator;
    
    private SpriteLoader SpriteLoader;
    public PurchaseItem PurchaseItem { get; set; }


    void Awake() {
        if (FingerAnim != null) {
            FingerAnim.SetActive( false );
        }
    }

    void Start() {
        EventDelegate.Add(Scrim.onClick, Hide);
        EventDelegate.Add(XButton.onClick, Hide);
    }

    void OnDestroy() {
        EventDelegate.Remove(Scrim.onClick, Hide);
        EventDelegate.Remove(XButton.onClick, Hide);
    }


    public void Configure( PurchaseItem purchaseItem ) {

        if (SpriteLoader == null) {
            // The sprite loader is fetched once, on the first Configure, from the instantiator's
            // instance.
            SpriteLoader = SpriteLoaderInstantiator.Instance.GetComponent<SpriteLoader>();
        }

        PurchaseItem = purchaseItem;
        // With a null item, only the loader is fetched, and the labels keep their previous
        // content.
        if (PurchaseItem != null) {

            // Keys use the lowercased description: "PUP_X" gives "pup_x_title" and
            // "pup_x_caption".
            string key = PurchaseItem.description.ToString().ToLower();
            TitleLabel.text = Localization.Get(key+"_title");
            DescriptionLabel.text = Localization.Get(key+"_caption");

            PurchaseButtonLabel.text = PurchaseItem.cost.ToString();
            PurchaseButtonLabelWide.gameObject.SetActive(false);
            PurchaseButtonLabelWide.text = "";

            // A free item hides both icons and the normal label and shows "FREE" on the wide
            // label. A currency other than coins or premium gold leaves the icon states as they
            // were.
            if (PurchaseItem.cost == 0) {
                CoinIcon.SetActive(false);
                SpinnerIcon.SetActive(false);
                PurchaseButtonLabel.gameObject.SetActive(false);
                PurchaseButtonLabelWide.gameObject.SetActive(true);
                PurchaseButtonLabelWide.text = "FREE";
            } else if (PurchaseItem.costCurrencyType == CurrencyType.COINS.ToString()) {
                PurchaseButtonLabel.gameObject.SetActive(true);
                CoinIcon.SetActive(true);
                SpinnerIcon.SetActive(false);
            } else if (PurchaseItem.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString()) {
                PurchaseButtonLabel.gameObject.SetActive(true);
                SpinnerIcon.SetActive(true);
                CoinIcon.SetActive(false);
            }

            SpriteLoader.OnChangeState(purchaseItem.description.ToString());

        }
        
    }


    public void Show() {
        gameObject.SetActive(true);

        // The tutorial check runs on each call, so Hide restores the X button, scrim and finger
        // only if the tutorial is still on at that moment.
        if (TutorialManager.Instance.IsTutorialOn) {
            XButton.transform.parent.gameObject.SetActive(false);
            Scrim.enabled = false;
            FingerAnim.SetActive(true);
        }
    }


    public void Hide() {
        gameObject.SetActive(false);

        if (TutorialManager.Instance.IsTutorialOn) {
            XButton.transform.parent.gameObject.SetActive(true);
            Scrim.enabled = true;
            FingerAnim.SetActive(false);
        }
    }
    
}
