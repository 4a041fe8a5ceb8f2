/*
 * Prompt to connect to Facebook to save progress. Awake sets the dialog type and Start fills the
 * localized text. The OnActionClick override raises ConnectClickedEvent when anyone has
 * subscribed, then dismisses.
 */
using UnityEngine;

public class ConnectToFacebookToSaveDialogController : BasePopup
{
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton ConnectButton;

    public delegate void ConnectClickedDelegate(GameObject go);
    public event ConnectClickedDelegate ConnectClickedEvent;

    void Awake()
    {
        PopupType = DialogType.CONNECT_TO_FACEBOOK_TO_SAVE;
    }
    
    void Start()
    {
        title.text = Localization.Get("fb_login_to_save_dialog_title");
        caption.text = Localization.Get("fb_login_to_save_dialog_caption");
        buttonLabel.text = Localization.Get("fb_login_to_save_dialog_button");
    }

    public override void OnActionClick()
    {
        if(ConnectClickedEvent != null)
        {
            ConnectClickedEvent(gameObject);
        }
        // Dismissal runs whether or not a subscriber handled the click.
        StartCoroutine(Dismiss());
    }
}
