/*
 * Shows who leads the active challenge during play and switches to a "you are the leader" banner
 * once the local score catches up. Start builds the local player's leaderboard entry, hides every
 * widget, waits until a game exists, then fades in the top leaderboard entry. UPDATE_SCORE events
 * update your score and start the banner when it reaches the leader's. UpdateLeader and
 * ShowYouAreTheLeaderBanner share leaderboardIsUpdating as a busy flag so their fades never
 * overlap, and showingYouAreTheLeaderBanner stops the banner repeating until UpdateLeader shows a
 * leader again.
 */
using System;
using UnityEngine;
using com.pellano.network;
using System.Collections;
using System.Collections.Generic;
using com.pellano.challenge;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using Facebook.Unity;

public class ChallengeObjectiveIndicatorController : MonoBehaviour
{
    public float FadeAnimationSpeed = 1f;

    public UILabel PlayerName;
    public UILabel ScoreLabel;
    public UITexture ProfileImage;

    public UILabel YouGotTheObject;
    public UILabel HighScoreObject;
    public UILabel CurrentLeaderObject;

    private Challenge activeChallenge;

    private ChallengeLeaderboardPlayer you;
    private ChallengeLeaderboardPlayer currentLeader;

    /// <summary>
    /// Busy flag: each fade coroutine spins until it is false, sets it while fading and clears it
    /// at the end.
    /// </summary>
    private bool leaderboardIsUpdating = false;
    private bool showingYouAreTheLeaderBanner = false;

    IEnumerator Start()
    {
        var dataManager = DataManager.Instance;

        var player = dataManager.GetCurrentPlayer();
        
        you = new ChallengeLeaderboardPlayer();
        you.PlayerId = Convert.ToInt64(player.UserId);

        if (FB.IsLoggedIn && player.facebookData != null)
        {
            FacebookPlayerInfo fbData = player.facebookData;

            you.FacebookId = fbData.PlayerInfo.id;
            you.DisplayName = fbData.PlayerInfo.name;

            // The cached image is assigned below right away; this callback replaces it when the
            // fetched texture arrives.
            NetworkWrapper.Instance.GetFacebookManager().GetProfileImage(fbData.PlayerInfo.id, (fbId, texture) => {
                you.DisplayImage = texture;
            });

            you.DisplayImage = fbData.PlayerInfo.image;
        }

        YouGotTheObject.alpha = 0;
        HighScoreObject.alpha = 0;
        CurrentLeaderObject.alpha = 0;
        PlayerName.alpha = 0;
        ProfileImage.alpha = 0;
        ScoreLabel.alpha = 0;

        // Polls once per frame; the challenge and leaderboard are read only after the kingdom and
        // its current game exist.
        while(SlingoKingdom.instance == null || SlingoKingdom.instance.currentGame == null)
        {
            yield return null;
        }

        activeChallenge = SlingoKingdom.instance.ActiveChallenge;
        // Entry 0 is taken as the leader, so the leaderboard needs at least one entry here.
        currentLeader = activeChallenge.Leaderboard[0];

        // forceUpdate makes the first fade-in happen even though currentLeader already equals
        // entry 0.
        StartCoroutine(UpdateLeader(true));
    }

    #region MonoBehaviour

    private void OnEnable()
    {
        EventDispatcher.AddListener(SlingoEventType.UPDATE_SCORE, OnUpdateScore);
    }

    private void OnDisable()
    {
        EventDispatcher.RemoveListener(SlingoEventType.UPDATE_SCORE, OnUpdateScore);
    }

    #endregion

    private void OnUpdateScore(IEvent evt)
    {
        var updateScoreEvent = (UpdateScoreEvent)evt;

        you.Score = updateScoreEvent.Score;

        // A tie counts as leading, matching the >= test in UpdateLeader.
        if(updateScoreEvent.Score >= currentLeader.Score && !showingYouAreTheLeaderBanner)
        {
            StartCoroutine(ShowYouAreTheLeaderBanner());
        }
    }

    public IEnumerator UpdateLeader(bool forceUpdate = false)
    {
        // Waits for any running fade so two coroutines do not animate the same widgets.
        while(leaderboardIsUpdating)
        {
            yield return null;
        }

        var leaderboards = activeChallenge.Leaderboard;

        // When you lead, the banner is shown (or kept) and the leader display is not redrawn.
        var youTheLeader = you.Score >= leaderboards[0].Score;

        if(youTheLeader)
        {
            if(!showingYouAreTheLeaderBanner)
            {
                yield return StartCoroutine(ShowYouAreTheLeaderBanner());
            }

            yield break;
        }

        // Without forceUpdate, redraws only when the top player or their score changed.
        if(forceUpdate ||
           currentLeader.PlayerId != leaderboards[0].PlayerId || currentLeader.Score != leaderboards[0].Score)
        {
            leaderboardIsUpdating = true;

            // Fade out
            for(float i = 1; i > 0; i -= Time.deltaTime * FadeAnimationSpeed)
            {
                ProfileImage.alpha = i;
                YouGotTheObject.alpha = i;
                HighScoreObject.alpha = i;

                yield return null;
            }

            ProfileImage.alpha = 0;
            YouGotTheObject.alpha = 0;
            HighScoreObject.alpha = 0;

            currentLeader = leaderboards[0];

            PlayerName.text = currentLeader.DisplayName;
            ProfileImage.mainTexture = currentLeader.DisplayImage;
            ScoreLabel.text = System.String.Format("{0:n0}", currentLeader.Score);

            // Fade in
            for(float i = 0; i <= 1; i += Time.deltaTime * FadeAnimationSpeed)
            {
                CurrentLeaderObject.alpha = i;
                PlayerName.alpha = i;
                ScoreLabel.alpha = i;
                ProfileImage.alpha = i;

                yield return null;
            }

            PlayerName.alpha = 1;
            ScoreLabel.alpha = 1;
            ProfileImage.alpha = 1;
            CurrentLeaderObject.alpha = 1;

            // Clearing this lets the banner show again if your score later reaches the new leader.
            showingYouAreTheLeaderBanner = false;
            leaderboardIsUpdating = false;
        }
    }

    private IEnumerator ShowYouAreTheLeaderBanner()
    {
        while(leaderboardIsUpdating)
        {
            yield return null;
        }

        // Checked again after waiting, since another call may have shown the banner meanwhile.
        if(showingYouAreTheLeaderBanner)
        {
            yield break;
        }

        leaderboardIsUpdating = true;
        showingYouAreTheLeaderBanner = true;

        // Fade out
        for(float i = 1; i > 0; i -= Time.deltaTime * FadeAnimationSpeed)
        {
            PlayerName.alpha = i;
            ScoreLabel.alpha = i;
            ProfileImage.alpha = i;
            CurrentLeaderObject.alpha = i;

            yield return null;
        }

        PlayerName.alpha = 0;
        ScoreLabel.alpha = 0;
        ProfileImage.alpha = 0;
        CurrentLeaderObject.alpha = 0;

        PlayerName.text = you.DisplayName;
        ProfileImage.mainTexture = you.DisplayImage;
        ScoreLabel.text = System.String.Format("{0:n0}", currentLeader.Score);

        // Fade in
        for(float i = 0; i <= 1; i += Time.deltaTime * FadeAnimationSpeed)
        {
            ProfileImage.alpha = i;
            YouGotTheObject.alpha = i;
            HighScoreObject.alpha = i;

            yield return null;
        }

        ProfileImage.alpha = 1;
        YouGotTheObject.alpha = 1;
        HighScoreObject.alpha = 1;

        leaderboardIsUpdating = false;
    }
}
