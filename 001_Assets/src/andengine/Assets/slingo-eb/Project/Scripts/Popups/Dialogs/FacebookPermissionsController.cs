/*
 * Facebook permissions prompt. Awake sets the dialog type, Start localizes the labels and binds
 * the action button, and OnDestroy unbinds it. A click raises ConfirmClickedEvent when anyone has
 * subscribed, then starts Dismiss.
 */
using UnityEngine;

public class FacebookPermissionsController : BasePopup {
    
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton actionButton;

    public delegate void ConfirmClickedDelegate(GameObject go);
    public event ConfirmClickedDelegate ConfirmClickedEvent;

    void Awake() {
        PopupType = DialogType.FACEBOOK_PERMISSIONS;
    }
    void Start() {
        title.text = Localization.Localize("facebook_permissions_dialog_title");
        caption.text = Localization.Localize("facebook_permissions_dialog_caption");
        buttonLabel.text = Localization.Localize("permissions_dialog_button_label");
        EventDelegate.Add(actionButton.onClick, OnActionButtonClicked);
    }

    void OnDestroy() {
        EventDelegate.Remove(actionButton.onClick, OnActionButtonClicked);
    }

    private void OnActionButtonClicked() {
        if(ConfirmClickedEvent != null) 
        {
            ConfirmClickedEvent(gameObject);
        }
        // Dismissal runs whether or not any subscriber was attached.
        StartCoroutine(Dismiss());
    }
}
