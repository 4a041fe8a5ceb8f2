
/*
 * Popup asking the player for inbox permissions. Start fills three labels from localization keys
 * and hooks the action button, which OnDestroy unhooks. A click raises ConfirmClickedEvent with
 * this GameObject when it has subscribers, then starts the dismiss coroutine.
 */
using UnityEngine;

using System.Collections.Generic;

public class InboxPermissionsController : BasePopup
{
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton actionButton;

    public delegate void ConfirmClickedDelegate(GameObject go);
    public event ConfirmClickedDelegate ConfirmClickedEvent;

    void Awake()
    {
        PopupType = DialogType.INBOX_PERMISSIONS;
    }

    // Use this for initialization
    void Start()
    {
        title.text = Localization.Localize("inbox_permissions_dialog_title");
        caption.text = Localization.Localize("inbox_permissions_dialog_caption");
        buttonLabel.text = Localization.Localize("permissions_dialog_button_label");

        EventDelegate.Add(actionButton.onClick, OnActionButtonClicked);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(actionButton.onClick, OnActionButtonClicked);
    }

    void OnActionButtonClicked()
    {
        if (ConfirmClickedEvent != null)
        {
            // Subscribers run before the dismiss coroutine starts, while the popup is still
            // showing.
            ConfirmClickedEvent(gameObject);
        }

        StartCoroutine(Dismiss());

    }
}
