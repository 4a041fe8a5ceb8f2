/*
 * Connect prompt popup typed as the Facebook-connect dialog. Start fills its three labels from
 * localized keys. The action click raises ConnectClickedEvent with this popup's game object, if
 * anything is subscribed, and then dismisses the popup either way.
 */
using UnityEngine;

public class SocialNetworkConnectController : BasePopup
{

    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton ConnectButton;
    public event ConnectClickedDelegate ConnectClickedEvent;
    public delegate void ConnectClickedDelegate(GameObject go);

    private void Awake()
    {
        base.PopupType = DialogType.CONNECT_TO_FACEBOOK;
    }

    private void Start()
    {
        this.title.text = Localization.Localize("social_network_connect_dialog_title");
        this.caption.text = Localization.Localize("social_network_connect_dialog_caption");
        this.buttonLabel.text = Localization.Localize("social_network_connect_dialog_button");
    }

    public override void OnActionClick()
    {
        if (ConnectClickedEvent != null)
        {
            ConnectClickedEvent(base.gameObject);
        }
        StartCoroutine(Dismiss());
    }
}
