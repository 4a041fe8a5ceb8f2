/*
 * Level-complete popup. Configure fills the labels, starts a coroutine that counts the score up in
 * stages and lights one star per threshold reached, and shows coins from newly reached stars.
 * After the fade-in it rebuilds the level leaderboard with the player's new score, stores it, and
 * may push a friend-beaten popup if the player's global rank improved. Next and Replay dismiss it,
 * which may request a connect-to-save prompt, fades out, and fires tutorial, Apptentive and event
 * calls. It then opens the next node, a gate check or this level again.
 */
using System.Collections;
using System.Collections.Generic;
using TelmeVan.Development.MCM;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.events;
using com.pellano.slingo.player;

public class WinPopup : BaseLevelPopup
{
    public PopupStarController[] StarControllersArray;
    public UILabel TitleLabel;
    public UILabel SubTitleLabel;
    public UILabel ReplayButtonLabel;
    public UILabel ActionButtonLabel;
    public UILabel CoinsWonLabel;
    public UISprite CoinStacksSprite;
    /// <summary>
    /// Star count before this result, copied from DataManager in Configure; DisplayCoins pays only
    /// for stars beyond it.
    /// </summary>
    private int prevLevelRingos;

    public const string PrefabPath = "Prefabs/Popups/WinPopup";
    /// <summary>
    /// Seconds the count-up would take to reach the full score at a constant rate.
    /// </summary>
    public float ScoreBarFillDuration = 3.0f;

    protected override void Configure()
    {
        base.Configure();

        if (levelData == null)
        {
            return;
        }

        TitleLabel.text = levelData.title != null ? levelData.title : string.Empty;
        // The subtitle is soon overwritten by the count-up coroutine with the running score.
        SubTitleLabel.text = levelData.subTitle != null ? levelData.subTitle : string.Empty;
        ActionButtonLabel.text = Localization.Localize("level_win_dialog_action_button_label");
        ReplayButtonLabel.text = Localization.Localize("level_win_dialog_replay_button_label");
        EnableLeaderboard(true);

        // Must be read before DisplayCoins, which depends on it.
        prevLevelRingos = DataManager.Instance.prevRingosNumber;
        StartCoroutine(PlayStarAnimations()); 
        DisplayCoins();
    }

    private void Start()
    {
        ShowAdMobAds();
        FetchPanels();
        // Clears the stored current leaderboard; OnFadeInComplete stores the rebuilt one.
        DataManager.Instance.SetLevelCurrentLeaderboard(null);
    }

    /// <summary>
    /// Finds the player by Facebook user id in both lists. A missing row keeps rank -1 and fails
    /// the check. A smaller rank is better, so moving from rank 5 in the original list to 3 in the
    /// current one pushes the friend-beaten popup, but only once the tutorial is complete.
    /// </summary>
    private void CheckForLeaderboardChanges()
    {
        FbUserInfo userInfo = DataManager.Instance.GetCurrentPlayer().facebookData.PlayerInfo;
        if (userInfo != null)
        {
            string playerId = userInfo.id;
            List<LeaderboardEntryData> originalLeaderboard = DataManager.Instance.GetLevelOriginalLeaderboard();
            List<LeaderboardEntryData> currentLeaderboard = DataManager.Instance.GetLevelCurrentLeaderboard();
            if (originalLeaderboard != null && currentLeaderboard != null)
            {
                int scoreLayerGlobalRank = -1;
                int originalLayerGlobalRank = -1;

                LeaderboardEntryData scoresLayerMatchingUser = currentLeaderboard.Find((x) => x.id == playerId);
                if (scoresLayerMatchingUser != null)
                {
                    scoreLayerGlobalRank = scoresLayerMatchingUser.globalRanking;
                }

                LeaderboardEntryData originalLayerMatchingUser = originalLeaderboard.Find((x) => x.id == playerId);
                if (originalLayerMatchingUser != null)
                {
                    originalLayerGlobalRank = originalLayerMatchingUser.globalRanking;
                }

                if (scoreLayerGlobalRank > 0 && originalLayerGlobalRank > 0 && scoreLayerGlobalRank < originalLayerGlobalRank && TutorialManager.Instance.TutorialComplete)
                {
                    PopupManager.Instance.RequestPush(FriendBeatenDialogController.prefabPath, true);
                }
            }
        }
    }

    /// <summary>
    /// Counts every star whose points objective is at or below maxScore, and only stars counted
    /// beyond prevLevelRingos add coins. Example: thresholds 1000, 2000 and 3000, maxScore 2500 and
    /// prevLevelRingos 1 count two stars, pay only the second, and use CoinStacks. Each objective
    /// must be a PointsObjectiveData or the cast throws.
    /// </summary>
    private void DisplayCoins()
    {
        int earnedCoins = 0;
        int numStars = 0;
        for (int i = 0; i < levelData.Stars.Count; i++)
        {
            if (levelResult.maxScore >= ((PointsObjectiveData)levelData.Stars[i].Objective).Score)
            {
                numStars++;
                if(numStars > prevLevelRingos) earnedCoins += levelData.Stars[i].GetSumOfRewardType(RewardType.REW_COINS);
            }
        }

        CoinsWonLabel.text = "You have won " + string.Format("{0:n0}", earnedCoins) + " coins!";
        if(numStars >= 3)
        {
            CoinStacksSprite.spriteName = "CoinBagBig";
        }
        else if(numStars == 2)
        {
            CoinStacksSprite.spriteName = "CoinStacks";
        }
        else if (numStars == 1)
        {
            CoinStacksSprite.spriteName = "CoinStacksSmall";
        }
        else
        {
            CoinsWonLabel.text = "You have won " + string.Format("{0:n0}", earnedCoins) + " coins!";
            CoinStacksSprite.spriteName = "CoinStacksSmall";
        }
    }    

    /// <summary>
    /// Counts the subtitle up from zero in stages that stop at each star threshold. A star is
    /// highlighted when maxScore reaches it; otherwise the text snaps to the final score and the
    /// coroutine ends. Requires at least three entries in levelData.Stars.
    /// </summary>
    private IEnumerator PlayStarAnimations()
    {
        if (levelResult == null)
        {
            yield break;
        }

        // Example: maxScore 30000 over 3 seconds is 10000 points per second, about 167 per frame
        // at 60 frames per second.
        float pointsPerSecond = levelResult.maxScore / ScoreBarFillDuration;
        float currentScore = 0f;
        float actualScore = levelResult.maxScore;
        float nextRingo = 0;

        nextRingo = ((PointsObjectiveData)levelData.Stars[0].Objective).Score;
        // Above the third threshold plays the three-star sound; above only the first plays the
        // other; at or below the first plays neither.
        if (actualScore > ((PointsObjectiveData)levelData.Stars[2].Objective).Score)
        {
            AudioManager.instance.Play("GSKWin3Stars");
        }
        else if (actualScore > nextRingo)
        {
            AudioManager.instance.Play("GSKWin1or2Stars");
        }
        AudioManager.instance.Play("GSKStarCountUp");
        // Each stage ends at the threshold or the real score, whichever comes first, and may
        // overshoot by one frame's step.
        while (currentScore < actualScore && currentScore < nextRingo)
        {
            currentScore += pointsPerSecond * Time.deltaTime;
            SubTitleLabel.text = ((int)currentScore).ToString("N0");
            yield return null;
        }

        // The star is decided from maxScore, not the counted value, so overshoot cannot light it.
        if (levelResult.maxScore >= ((PointsObjectiveData)levelData.Stars[0].Objective).Score)
        {
            AudioManager.instance.Play("GSKStar1");
            HighlightStar(0);
        }
        else
        {
            SubTitleLabel.text = levelResult.maxScore.ToString("N0");
            AudioManager.instance.Stop("GSKStarCountUp");
            yield break;
        }

        nextRingo = ((PointsObjectiveData) levelData.Stars[1].Objective).Score;
        while (currentScore < actualScore && currentScore < nextRingo)
        {
            currentScore += pointsPerSecond * Time.deltaTime;
            SubTitleLabel.text = ((int) currentScore).ToString("N0");
            yield return null;
        }
        
        if (levelResult.maxScore >= ((PointsObjectiveData)levelData.Stars[1].Objective).Score)
        {
            AudioManager.instance.Play("GSKStar2");
            HighlightStar(1);
        }
        else
        {
            SubTitleLabel.text = levelResult.maxScore.ToString("N0");
            AudioManager.instance.Stop("GSKStarCountUp");
            yield break;
        }

        nextRingo = ((PointsObjectiveData) levelData.Stars[2].Objective).Score;
        while (currentScore < actualScore && currentScore < nextRingo)
        {
            currentScore += pointsPerSecond * Time.deltaTime;
            SubTitleLabel.text = ((int) currentScore).ToString("N0");
            yield return null;
        }
        
        if (levelResult.maxScore >= ((PointsObjectiveData)levelData.Stars[2].Objective).Score)
        {
            AudioManager.instance.Play("GSKStar3");
            HighlightStar(2);
        }
        else
        {
            SubTitleLabel.text = levelResult.maxScore.ToString("N0");
            AudioManager.instance.Stop("GSKStarCountUp");
            yield break;
        }

        while (currentScore < actualScore)
        {
            currentScore += pointsPerSecond * Time.deltaTime;
            SubTitleLabel.text = ((int) currentScore).ToString("N0");
            yield return null;
        }

        // Float steps rarely land exactly on the score, so the exact value is shown last.
        SubTitleLabel.text = levelResult.maxScore.ToString("N0");
        AudioManager.instance.Stop("GSKStarCountUp");
    }

    /// <summary>
    /// After the fade-out, and only once the tutorial is complete, looks up the next map node. An
    /// id containing "G" goes to the gate unlock check; any other id opens the sign-in dialog for
    /// that node.
    /// </summary>
    private IEnumerator DismissAndPlay()
    {
        yield return StartCoroutine(Dismiss());
        if(TutorialManager.Instance.TutorialComplete)
        {
            var dm = DataManager.Instance;
            var config = dm.GetSlingoConfig();
            var nextNodeId = config.GetNextMapNodeId(levelId);

            if(nextNodeId.Contains("G"))
            {
                MapManager.instance.DetermineIfGateUnlockDialogShouldShow(nextNodeId);
            } else {
                PopupManager.Instance.RequestPushDialog(DialogType.SIGNIN, nextNodeId);
            }
        }
    }

    private IEnumerator DismissAndReplay()
    {
        yield return StartCoroutine(Dismiss());
        // Replaying opens the sign-in dialog for this same level.
        PopupManager.Instance.RequestPushDialog(DialogType.SIGNIN, levelId);
    }

    /// <summary>
    /// Requests the connect-to-save dialog only when online, not logged in to Facebook, with no
    /// stars before this result, and with the level listed in the server config. Example: "L3, L7"
    /// splits and trims to L3 and L7.
    /// </summary>
    private bool DisplayFBLoginToSaveDialogIfNeeded()
    {
        DataManager dm = DataManager.Instance;
        bool show = false;
        if (NetworkWrapper.Instance.IsOnline && !Facebook.Unity.FB.IsLoggedIn && dm.prevRingosNumber == 0)
        {
            SlingoConfig config = dm.GetSlingoConfig();
            if (dm.serverConfig.ContainsKey(com.pellano.slingo.ServerConfig.FB_LOGIN_PROMPT_LEVELS))
            {
                string[] levels = new string[0];
                string levelsStr = dm.serverConfig[com.pellano.slingo.ServerConfig.FB_LOGIN_PROMPT_LEVELS];
                levels = levelsStr.Split(','); 
                for (int i = 0; i < levels.Length; i++)
                {
                    levels[i] = levels[i].Trim();
                }
                for (int i = 0; i < levels.Length; i++)
                {
                    if (dm.CurrentLevelId == levels[i])
                    {
                        show = true;
                        break;
                    }
                }
            }

            if (show)
            {
                PopupManager.Instance.RequestPushDialog(DialogType.CONNECT_TO_FACEBOOK_TO_SAVE);
            }
        }
        return show;
    }

    /// <summary>
    /// Requests the save prompt before fading out. Then runs the L1 tutorial step, the Apptentive
    /// engagement for level 5 and up while the tweak (default true) is on, and the online-only UI
    /// event, and last the finished and WIN popup-closed events.
    /// </summary>
    protected override IEnumerator Dismiss()
    {
        DisplayFBLoginToSaveDialogIfNeeded();
        yield return StartCoroutine(base.Fade(1, 0));
        if (levelId == "L1")
        {
            TutorialManager.Instance.PlayNextTutorial();
        }

        if (TelmeVan.Development.MCM.Tweaks.GetBool("apptentiveEnabled", true) &&
            DataManager.Instance.GetCurrentLevelIdAsInt() >= 5)
        {
            ShowApptentivePopup();
        }

        if (NetworkWrapper.Instance.IsOnline)
        {
            DrareVanManager.Instance.UiEvent("level_success_dismiss");
        }
        DispatchFinishedEvent();
        EventDispatcher.TriggerEvent(new PopupClosedEvent(DialogType.WIN));
    }

    [TelmeVan.Development.MCM.Tweaks.BindTrigger(Description = "Show AppTentive popup")]
    public static void ShowApptentivePopup(string v = "")
    {
        Apptentive.Engage("level_end");
    }

    private void HighlightStar(int index)
    {
        StarControllersArray[index].PlayStarAnimation();
    }

    private float ComputeScoreRatio()
    {
        var ret = 0.0f;
        // Maps maxStars 1, 2 and 3 to 0.1, 0.5 and 1.0; any other count gives 0.
        switch (levelResult.maxStars)
        {
            case 1:
                ret = 0.1f;
                break;
            case 2:
                ret = 0.5f;
                break;
            case 3:
                ret = 1.0f;
                break;
            default:
                ret = 0.0f;
                break;
        }
        return ret;
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// Rebuilds leaderboardData from clones of the original rows with the player's row placed by
    /// the new score, then configures, stores and compares it. Example: A 900, B 500, C 300 and a
    /// new score of 600 with the player absent: B is the first row at or below 600, so insertIndex
    /// is 1, B and C each drop a rank, and the result is A, player, B, C.
    /// </summary>
    protected override void OnFadeInComplete()
    {
        DataManager dm = DataManager.Instance;
        if (dm == null)
        {
            return;
        }

        List<LeaderboardEntryData> originalList = dm.GetLevelOriginalLeaderboard();
        leaderboardData = new List<LeaderboardEntryData>();
        
        if (originalList != null)
        {
            bool userFound = false;
            bool userInOriginalList = false;
            int originalLength = originalList.Count;
            int insertIndex = -1;
            int playerScore = levelResult != null ? levelResult.maxScore : 0;

            for (int i = 0; i < originalLength; i++)
            {
                var entry = originalList[i].Clone();
                if (entry != null)
                {
                    // The player's old row is never copied; a fresh row is inserted below.
                    if (entry.id == Facebook.Unity.AccessToken.CurrentAccessToken.UserId)
                    {
                        userInOriginalList = true;
                    }
                    else
                    {
                        if (entry.score <= playerScore)
                        {
                            if (insertIndex == -1)
                            {
                                // The index refers to leaderboardData, which is one shorter once
                                // the player's old row has been skipped.
                                insertIndex = userInOriginalList ? i - 1 : i;
                            }
                            // Rows shift down a rank only when the player had no row above them.
                            // Example: A 900, player 550, B 500 and a new score of 600 gives
                            // insertIndex 1 with B's rank unchanged.
                            if (!userInOriginalList && entry.globalRanking >= 0)
                            {
                                entry.globalRanking++;
                            }
                        }
                        leaderboardData.Add(entry);
                    }
                }
            }

            if (insertIndex == -1)
            {
                // No row at or below the score puts the player last.
                insertIndex = leaderboardData.Count;
            }

            if (!userFound && insertIndex > -1)
            {
                Player player = dm.GetCurrentPlayer();
                if (player == null)
                {
                    // With no player, the method returns before the list is configured or stored.
                    return;
                }
                FbUserInfo friendData = player.facebookData.PlayerInfo;
                if (friendData != null)
                {
                    LeaderboardEntryData data = new LeaderboardEntryData();
                    // The rank is set only if the new entry's default globalRanking is
                    // non-negative; it is the position in this list.
                    if (data.globalRanking >= 0)
                    {
                        data.globalRanking = insertIndex + 1;
                    }
                    data.name = friendData.name;
                    data.id = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                    data.score = playerScore;
                    data.picture = friendData.image;
                    leaderboardData.Insert(insertIndex, data);
                }
                else
                {
                    // The list is still configured and stored, without the player's row.
                    Debug.LogError("FriendData is null");
                }
            }
            ConfigureLeaderboard();
            dm.SetLevelCurrentLeaderboard(leaderboardData);

            CheckForLeaderboardChanges();
        }
    }

    public void OnNextButtonClicked()
    {
        AudioManager.instance.Play("GSKGenericClick");
        StartCoroutine(DismissAndPlay());
    }

    public void OnReplay()
    {
        StartCoroutine(DismissAndReplay());
    }
}
