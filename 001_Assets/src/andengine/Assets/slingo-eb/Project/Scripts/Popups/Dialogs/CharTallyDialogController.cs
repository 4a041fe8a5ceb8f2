/*
 * Shows a localized tally dialog that closes through OnClose from three sources: the action
 * button, the close button, or a CHARS_CHALLENGE_TALLYING_DONE event from EventDispatcher. Start
 * calls the base Configure, and the listener hooks add and remove these handlers in matching
 * pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;

public class CharTallyDialogController : BasePopup
{
    public UIButton ActionButton;
    public UILabel Title;
    public UILabel BodyText;
    public UILabel OkText;
    /// <summary>
    /// Both delegates are kept in fields so RemoveEventListeners passes the same instances that
    /// AddEventListeners registered on the buttons.
    /// </summary>
    EventDelegate actionButtonDelegate;          
    EventDelegate closeButtonDelegate;

    void Start()
    {
        Configure();
    }

    protected override void LocalizeText()
    {
        base.LocalizeText();
        Title.text = Localization.Get("char_tally_dialog_title");
        BodyText.text = Localization.Get("char_tally_dialog_body");
        OkText.text = Localization.Get("char_tally_dialog_button_label");
    }

    protected override void AddEventListeners()
    {
        base.AddEventListeners();
        actionButtonDelegate = new EventDelegate(OnClose);
        closeButtonDelegate = new EventDelegate(OnClose);
        ActionButton.onClick.Add(actionButtonDelegate);
        closeButton.onClick.Add(closeButtonDelegate);
        EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TALLYING_DONE, OnChallengeTallyDone);
    }

    protected override void RemoveEventListeners()
    {
        // Unregisters in reverse order of AddEventListeners, calling the base hook last.
        EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TALLYING_DONE, OnChallengeTallyDone);   
        ActionButton.onClick.Remove(actionButtonDelegate);
        closeButton.onClick.Remove(closeButtonDelegate);
        base.RemoveEventListeners();
    }

    protected void OnChallengeTallyDone(IEvent evt)
    {
        OnClose();
    }
}
