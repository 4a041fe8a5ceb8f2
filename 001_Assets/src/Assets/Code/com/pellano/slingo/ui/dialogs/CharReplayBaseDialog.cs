/*
 * Base for dialogs that offer a replay: it shows the leader and runner-up, and its action button
 * appears only while the challenge manager reports a running challenge. It also listens for
 * availability changes and hides the button when a challenge becomes unavailable. Tapping the
 * button reopens the start dialog if a challenge still runs, then closes. Closing plays a
 * preloaded ad and waits for it before fading out.
 */
using System.Collections;
using System.Collections.Generic;
using com.pellano.challenge;
using com.pellano.slingo.events;
using UnityEngine;

public class CharReplayBaseDialog : CharBaseDialog
{
    protected override void AddEventListeners()
    {
        base.AddEventListeners();
        EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_AVAILABILITY, OnChallengeAvailabilityChanged);
    }

    protected override void RemoveEventListeners()
    {
        base.RemoveEventListeners();
        EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_AVAILABILITY, OnChallengeAvailabilityChanged);
    }

    /// <summary>
    /// Without a DataManager the button stays hidden, since inProgress keeps its false default.
    /// </summary>
    protected void DetermineReplayButtonVisibility()
    {
        bool inProgress = false;
        DataManager dataMan = DataManager.Instance;
        if (dataMan != null)
        {
            inProgress = dataMan.ChallengeManager.IsChallengeRunning;
        }
        actionButton.gameObject.SetActive(inProgress);
    }

    protected override void OnActionButtonClick()
    {
        base.OnActionButtonClick();
        // Checked again at tap time because the challenge may have ended since the button was
        // shown; the dialog closes either way.
        if (DataManager.Instance.ChallengeManager.IsChallengeRunning)
        {
            OpenCharStartDialog(this.challenge);
        }
        OnClose();
    }

    public override void OnClose()
    {
        base.OnClose();
        
        StartCoroutine(this.DismissAndQuit());
    }
    
    /// <summary>
    /// The ad plays first, then the fade from full to zero opacity. The finished event goes out
    /// only when SlingoKingdom.instance is null.
    /// </summary>
    IEnumerator DismissAndQuit()
    {
        yield return StartCoroutine(ShowInterstialAdAndWait());
        // dismiss the dialog
        yield return StartCoroutine(this.Fade(1.0f, 0.0f));

        // If SlingoKingdom doesn't exist, dispatch that the popup is finished
        if (SlingoKingdom.instance == null)
        {
            DispatchFinishedEvent();
        }
    }
    
    public void EnableDialogButtons(bool enable)
    {
        closeButton.isEnabled = enable;
    }

    public void SetChallenge(Challenge newChallenge)
    {
        List<CharBaseDialogComponent> components = new List<CharBaseDialogComponent>();
        components.Add(CharBaseDialogComponent.LEADER);
        components.Add(CharBaseDialogComponent.RUNNERUP);
        base.SetChallenge(newChallenge, components);
    }

    protected void OnChallengeAvailabilityChanged(IEvent e)
    {
        var evt = e as CharsChallengeAvailabilityEvent;
        if (!evt.IsAvailable)
        {
            actionButton.gameObject.SetActive(false);
        }
    }
}
