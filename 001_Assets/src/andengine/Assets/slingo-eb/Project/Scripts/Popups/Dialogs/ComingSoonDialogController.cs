/*
 * Static coming-soon popup: Awake sets its dialog type and localized text, and the close button is
 * bound to OnClose in Start and unbound in OnDestroy.
 */
using UnityEngine;

public class ComingSoonDialogController : BasePopup
{
    public UILabel title;
    public UILabel caption;

    private void Awake()
    {
        PopupType = DialogType.COMING_SOON;
        title.text = Localization.Localize("coming_soon_dialog_title");
        caption.text = Localization.Localize("coming_soon_dialog_caption");
    }

    void Start()
    {
        EventDelegate.Add(closeButton.onClick, OnClose);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(closeButton.onClick, OnClose);
    }
}
