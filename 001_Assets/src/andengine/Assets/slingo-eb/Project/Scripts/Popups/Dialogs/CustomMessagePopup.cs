/*
 * Generic message popup that starts with default localized text, which callers can replace through
 * the setters after Awake. The action button closes the popup, and SetAction can add one extra
 * callback that runs alongside the close. OnDestroy removes both bindings.
 */
using UnityEngine;

public class CustomMessagePopup : BasePopup
{
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton ActionButton;
    EventDelegate.Callback Action;

    void Awake()
    {
        title.text = Localization.Get("default_dialog_title");
        caption.text = Localization.Get("default_dialog_caption");
        buttonLabel.text = Localization.Get("default_dialog_button_label");
        
        // The null check lets the popup exist without an action button, in which case the close
        // binding is skipped.
        if (ActionButton != null)
            EventDelegate.Add(ActionButton.onClick, OnClose);
    }

    public void SetTitle(string text)
    {
        title.text = text;
    }

    public void SetCaption(string text)
    {
        caption.text = text;
    }

    public void SetButtonLabel(string text)
    {
        buttonLabel.text = text;
    }

    public void SetAction(EventDelegate.Callback action)
    {
        Action = action;
        EventDelegate.Add(ActionButton.onClick, Action);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(ActionButton.onClick, OnClose);

        // we need to make sure we remove the optional delegate we added before destroying this object.
        if (Action != null)
        {
            EventDelegate.Remove(ActionButton.onClick, Action);
            Action = null;
        }
    }
}
