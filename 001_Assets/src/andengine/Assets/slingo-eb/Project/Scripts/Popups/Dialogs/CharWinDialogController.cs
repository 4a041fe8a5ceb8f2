/*
 * Win dialog for a challenge. Start fills the labels, configures the popup and plays a win sound.
 * Closing claims the challenge reward over the network and then fades the dialog out. The action
 * button uses the same close path, and SetChallenge refreshes only the player and prize parts of
 * the base dialog.
 */
using com.pellano.challenge;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharWinDialogController : CharBaseDialog 
{
    public UILabel subTitle2Label;
    private void Start() 
	{
		// localizations
		titleLabel.text = string.Format(Localization.Get("char_win_dialog_title"));
		subTitleLabel.text = string.Format(Localization.Get("char_win_dialog_subtitle"));
        subTitle2Label.text = string.Format(Localization.Get("char_win_dialog_subtitle2"));
		actionButtonLabel.text = string.Format(Localization.Get("char_win_dialog_button_label"));

        Configure();
        AudioManager.instance.Play("GSKWin3Stars");
    }

    public void EnableDialogButtons(bool enable)
    {
        closeButton.isEnabled = enable;
    }

    public override void OnClose()
    {
        // With no challenge set, the dialog closes without claiming anything.
        if(challenge != null)
            NetworkWrapper.Instance.ClaimChallengeReward(challenge.Id.ToString());

        base.OnClose();
        StartCoroutine(DismissAndQuit());
    }

    protected override void OnActionButtonClick()
    {
        base.OnActionButtonClick();
        OnClose();
    }

    IEnumerator DismissAndQuit()
    {
        yield return (StartCoroutine(Fade(1.0f, 0.0f)));

        // The finished event is dispatched only after the fade has ended, and only when no
        // SlingoKingdom instance exists.
        if(SlingoKingdom.instance == null)
            DispatchFinishedEvent();
    }

    public void SetChallenge(Challenge newChallenge)
    {
        List<CharBaseDialogComponent> componentsToUpdate = new List<CharBaseDialogComponent>();
        componentsToUpdate.Add(CharBaseDialogComponent.PLAYER);
        componentsToUpdate.Add(CharBaseDialogComponent.PRIZE);
        SetChallenge(newChallenge, componentsToUpdate);
    }
}
