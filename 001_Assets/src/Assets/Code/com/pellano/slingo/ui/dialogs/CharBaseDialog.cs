/*
 * Base for the challenge-result dialogs: it keeps the current challenge and fills the leader,
 * player, runner-up and prize widgets from it. Subclasses call SetChallenge with a list of the
 * sections to fill. The action button's click is hooked in AddEventListeners and unhooked in
 * RemoveEventListeners. Leader, runner-up and prize updates return without change when any of
 * their widgets is unassigned. Shared helpers open the start dialog for a challenge and play a
 * preloaded ad, waiting until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.pellano.challenge;
using com.pellano.slingo.events;
using com.pellano.slingo;
using UnityEngine;
using com.pellano.slingo.ui.popups;

public class CharBaseDialog : BasePopup
{
    /// <summary>
    /// Set by SetChallenge and reused by subclasses, e.g. when the replay dialog reopens the start
    /// dialog for the same challenge.
    /// </summary>
    protected Challenge challenge;
    
    public UILabel titleLabel;
    public UILabel subTitleLabel;
    public UILabel actionButtonLabel;
    public UITexture leaderTexture;
    public UILabel leaderNameLabel;
    public UILabel leaderScoreLabel;
    public UITexture playerTexture;
    public UILabel playerNameLabel;
    public UILabel playerScoreLabel;
    public UITexture runnerUpTexture;
    public UILabel runnerUpNameLabel;
    public UILabel runnerUpScoreLabel;
    public UILabel prizeAmountLabel;
    public UILabel prizeDescriptionLabel;
    public UIButton actionButton;
    
    /// <summary>
    /// The click handler is attached only when the button is assigned, and the base listeners are
    /// added after it.
    /// </summary>
    protected override void AddEventListeners()
    {
        if (this.actionButton != null) {
            EventDelegate.Add(actionButton.onClick, OnActionButtonClick);
        }
        base.AddEventListeners();
    }
    
    protected override void RemoveEventListeners()
    {
        if (this.actionButton != null) {
            EventDelegate.Remove(actionButton.onClick, OnActionButtonClick);
        }
        base.RemoveEventListeners();
    }
    
    /// <summary>
    /// Removing the listeners unhooks this handler from the button, so a second tap does not run
    /// the action again. Overrides call this first and then do their own work.
    /// </summary>
    protected virtual void OnActionButtonClick()
    {
        AudioManager.instance.Play("GSKGenericClick");
        RemoveEventListeners();
    }
    
    /// <summary>
    /// Nothing changes when any of the three leader widgets is unassigned or the competitor is
    /// null. Scores use the "n0" format, which gives whole numbers with group separators: 1234567
    /// shows as 1,234,567 under an English culture.
    /// </summary>
    protected void UpdateLeader(ChallengeLeaderboardPlayer competitor)
    {
        if (this.leaderNameLabel == null || this.leaderTexture == null || this.leaderScoreLabel == null) {
            return;
        }
        
        if (competitor != null)
        {
            if (this.leaderScoreLabel != null) {
                this.leaderScoreLabel.text = String.Format("{0:n0}", competitor.Score);
            }
            this.leaderNameLabel.text = competitor.DisplayName;
            this.leaderTexture.mainTexture = competitor.DisplayImage;
        }
    }
    
    protected void UpdateRunnerUp(ChallengeLeaderboardPlayer competitor)
    {
        if (this.runnerUpScoreLabel == null || this.runnerUpNameLabel == null || this.runnerUpTexture == null) {
            return;
        }
        
        if (competitor != null)
        {
            if (this.runnerUpScoreLabel != null) {
                this.runnerUpScoreLabel.text = String.Format("{0:n0}", competitor.Score);
            }
            this.runnerUpNameLabel.text = competitor.DisplayName;
            this.runnerUpTexture.mainTexture = competitor.DisplayImage;
        }
    }
    
    /// <summary>
    /// Only the competitor is checked here. The name label and texture must be assigned, while the
    /// score label may be absent.
    /// </summary>
    protected void UpdatePlayer(ChallengeLeaderboardPlayer competitor)
    {
        if (competitor == null) {
            return;
        }
        
        if (this.playerScoreLabel != null) {
            this.playerScoreLabel.text = String.Format("{0:n0}", competitor.Score);
        }
        this.playerNameLabel.text = competitor.DisplayName;
        this.playerTexture.mainTexture = competitor.DisplayImage;
    }
    
    /// <summary>
    /// The amount is written only when both prize labels exist; for example, 2500 shows as 2,500
    /// under an English culture.
    /// </summary>
    protected void SetPrize(Challenge.RewardType prizeType, int prizeAmount)
    {
        if (this.prizeAmountLabel == null || this.prizeDescriptionLabel == null) {
            return;
        }
        
        this.prizeAmountLabel.text = String.Format("{0:n0}", prizeAmount);

        switch (prizeType)
        {
            case Challenge.RewardType.COINS:
                break;
            case Challenge.RewardType.HEARTS:
                break;
            case Challenge.RewardType.RINGOS:
                break;
        }
    }
    
    /// <summary>
    /// Stores the challenge, then updates each listed section in list order; an empty list only
    /// stores it. Both PLAYER and LEADER read leaderboard entry 0, and RUNNERUP needs at least two
    /// entries. For example, a one-entry leaderboard fills the leader but leaves the runner-up
    /// untouched.
    /// </summary>
    protected void SetChallenge(Challenge newChallenge, List<CharBaseDialogComponent> components)
    {
        challenge = newChallenge;
        foreach (CharBaseDialogComponent component in components) {
            
            switch (component)
            {
                case CharBaseDialogComponent.PLAYER:
                    if (challenge.Leaderboard.Count > 0) {
                        UpdatePlayer(challenge.Leaderboard[0]);
                    }
                    break;
                case CharBaseDialogComponent.LEADER:
                    if (challenge.Leaderboard.Count > 0) {
                        UpdateLeader(challenge.Leaderboard[0]);
                    }
                    break;
                case CharBaseDialogComponent.RUNNERUP:
                    if (challenge.Leaderboard.Count > 1) {
                        UpdateRunnerUp(challenge.Leaderboard[1]);
                    }
                    break;
                case CharBaseDialogComponent.PRIZE:
                    SetPrize(challenge.Type, challenge.RewardAmount);
                    break;
            }
        }
        
    }
    
    protected void OpenCharStartDialog(Challenge challenge)
    {
        // Pushes a new start dialog through the popup manager and passes it the challenge so it
        // can fill its own leader and prize sections.
        GameObject goDialog  = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_START);
        CharStartDialogController dialog = goDialog.GetComponent<CharStartDialogController>();
        dialog.SetChallenge(challenge);
    }

    /// <summary>
    /// Yields one frame at a time while the ad manager reports ads showing. If none is showing
    /// right after the request, the coroutine ends without waiting a frame.
    /// </summary>
    protected IEnumerator ShowInterstialAdAndWait()
    {
        AdManager adManager = AdManager.instance;
        adManager.ShowPreloadedAd();

        while (adManager.AdsAreShowing)
        {
            // Wait until ads are done
            yield return null;
        }

    }
}
