/*
 * Dialog shown for a lost challenge: SetChallenge fills the leader and prize sections, and Start
 * sets four localized texts before Configure. Closing, through the close path or the action
 * button, clears the player's last played challenge id. It then fades out and dispatches the
 * finished event only when SlingoKingdom.instance is null.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.challenge;
using com.pellano.slingo;
using com.pellano.slingo.player;

public class CharLoseDialogController : CharBaseDialog
{

    public UILabel subTitle2Label;

    void Start()
    {
        titleLabel.text = String.Format(Localization.Get("char_lose_dialog_title"));
        subTitleLabel.text = String.Format(Localization.Get("char_lose_dialog_subtitle"));
        subTitle2Label.text = String.Format(Localization.Get("char_lose_dialog_subtitle2"));
        actionButtonLabel.text = String.Format(Localization.Get("char_lose_dialog_button_label"));
        Configure();
    }
    
    public void EnableDialogButtons(bool enable)
    {
        closeButton.isEnabled = enable;
    }

    /// <summary>
    /// The last played challenge id is cleared before the base close runs, so it is gone by the
    /// time the fade starts.
    /// </summary>
    public override void OnClose()
    {
        DataManager dataMan = DataManager.Instance;
        Player player = dataMan.GetCurrentPlayer();
        dataMan.ChallengeManager.ClearLastChallengeIdPlayed(player);

        base.OnClose();
        StartCoroutine(this.DismissAndQuit());
    }

    /// <summary>
    /// The base call plays the click sound and unhooks the button before closing, so each tap
    /// closes the dialog only once.
    /// </summary>
    protected override void OnActionButtonClick()
    {
        base.OnActionButtonClick();
        OnClose();
    }

    IEnumerator DismissAndQuit()
    {
        // dismiss the dialog
        yield return StartCoroutine(this.Fade(1.0f, 0.0f));

        // If SlingoKingdom doesn't exist, dispatch that the popup is finished
        if (SlingoKingdom.instance == null)
        {
            DispatchFinishedEvent();
        }
    }
    
    public void SetChallenge(Challenge newChallenge)
    {
        List<CharBaseDialogComponent> components = new List<CharBaseDialogComponent>();
        components.Add(CharBaseDialogComponent.LEADER);
        components.Add(CharBaseDialogComponent.PRIZE);
        base.SetChallenge(newChallenge, components);
    }
}
