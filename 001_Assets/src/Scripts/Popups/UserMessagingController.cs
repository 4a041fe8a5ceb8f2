/*
 * Popup whose title, caption and button text come from the connection prompt keys in Awake. Its
 * button, if assigned, closes it, and the handler is removed on destroy.
 */
using UnityEngine;

public class UserMessagingController : BasePopup
{
    public UILabel title;

    public UILabel caption;

    public UILabel buttonLabel;

    public UIButton ActionButton;

    private void Awake()
    {
        title.text = Localization.Get("connection_prompt_dialog_title");
        caption.text = Localization.Get("connection_prompt_dialog_caption");
        buttonLabel.text = Localization.Get("connection_prompt_dialog_button");
        if (ActionButton != null)
        {
            EventDelegate.Add(ActionButton.onClick, OnClose);
        }
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(ActionButton.onClick, OnClose);
    }
}
