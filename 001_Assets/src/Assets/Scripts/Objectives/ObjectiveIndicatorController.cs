/*
 * Drives the in-game objective banner: an ordered list of score targets (ringo thresholds, friends
 * to pass, a high score) shown one at a time and ticked off with a check mark as the score rises.
 * Awake caches the three child controllers and adds an ObjectiveLevelPopup that supplies
 * leaderboard data. Initialize waits for player, level, leaderboard and game, builds the list,
 * then subscribes to score updates. Score events set TargetIndex, and a single
 * TransitionToTargetObjective coroutine, guarded by Animating, walks CurrentIndex toward it.
 * Final-spins events swap a non-ringo objective for the next ringo target and swap it back
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;

public class ObjectiveIndicatorController : MonoBehaviour
{
    private const float DISAPPEAR_DELAY = 4f;

    private const string InTransitionID = "TransitionIn";
    private const string OutTransitionID = "TransitionOut";

    public HOTweenComponent MainHOTween;
    public float DelayUntilFirstObjectiveShown = 3.0f;

    public UIPanel AnimParentPanel;

    public GameObject CheckMark;
    public GameObject Background;
    public GameObject HighScore;
    public GameObject NextRingo;
    public GameObject PassFriend;

    public Animator animator;

    private bool isVisible = false;

    private NextRingoObjectiveController _nextRingoObjectiveController;
    private HighScoreObjectiveController _highScoreObjectiveController;
    private PassFriendObjectiveController _passFriendObjectiveController;
    private List<ScoreObjective> Objectives;

    private ScoreObjective currentScoreObjective;
    private int CurrentScore;
    private ObjectiveLevelPopup popup;

	/// <summary>
	/// Index of the displayed objective. It stays -1 until Initialize shows the first one, which
	/// keeps score events from starting animations before then.
	/// </summary>
	private int CurrentIndex = -1;
    /// <summary>
    /// Index of the first objective the current score has not reached. It equals Objectives.Count
    /// once all are reached.
    /// </summary>
    private int TargetIndex = -1;
    /// <summary>
    /// True while TransitionToTargetObjective runs, so score events only move TargetIndex instead
    /// of starting a second walk.
    /// </summary>
    private bool Animating = false;

    /// <summary>
    /// CurrentIndex saved while final spins show a ringo objective in its place, or -1 when nothing
    /// is saved.
    /// </summary>
    private int StoredIndex = -1;
	
    void Awake()
    {
        if (animator == null)
        {
            Debug.LogError("Could not find animator component - this should never happen.");
        }

        if (MainHOTween == null)
        {
            Debug.LogError("MainHOTween == null");
        }

        if (Background == null)
        {
            Debug.LogError("Background == null");
        }

        if (HighScore == null)
        {
            Debug.LogError("HighScore == null");
        }
        else
        {
            _highScoreObjectiveController = HighScore.GetComponent<HighScoreObjectiveController>();
            if (_highScoreObjectiveController == null)
            {
                Debug.LogError("_highScoreObjectiveController == null");
            }
        }

        if (NextRingo == null)
        {
            Debug.LogError("NextRingo == null");
        }
        else
        {
            _nextRingoObjectiveController = NextRingo.GetComponent<NextRingoObjectiveController>();
            if (_nextRingoObjectiveController == null)
            {
                Debug.LogError("_nextRingoObjectiveController == null");
            }
        }

        if (PassFriend == null)
        {
            Debug.LogError("PassFriend == null");
        }
        else
        {
            _passFriendObjectiveController = PassFriend.GetComponent<PassFriendObjectiveController>();
            if (_passFriendObjectiveController == null)
            {
                Debug.LogError("_passFriendObjectiveController == null");

            }
        }

        // The popup is added at run time. This class uses it to load level leaderboard data and to
        // find friends to target.
        popup = this.gameObject.AddComponent<ObjectiveLevelPopup>();

        EventDispatcher.AddListener(SlingoEventType.SHOW_FINAL_SPINS, OnShowFinalSpins);
        EventDispatcher.AddListener(SlingoEventType.HIDE_FINAL_SPINS, OnHideFinalSpins);
    }

    void Start()
    {
        // The panel stays transparent until Appear fades it in.
        AnimParentPanel.alpha = 0.0f;
        StartCoroutine(Initialize());
    }

    protected IEnumerator Initialize()
    {
        CheckMark.SetActive(false);

        while (DataManager.Instance.GetCurrentPlayer() == null || DataManager.Instance.CurrentLevelId == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // An empty level id falls back to level L1.
        if (DataManager.Instance.CurrentLevelId == string.Empty)
        {
            popup.Configure("L1");
        }
        else
        {
            popup.Configure(DataManager.Instance.CurrentLevelId);
        }

        popup.SetLeaderboadData(DataManager.Instance.GetLevelOriginalLeaderboard());

        // Polls for the sorted leaderboard at most five times, one second apart. After that,
        // objectives are built anyway.
        int count = 0;
        while (!popup.sortedListIsReady && count < 5)
        {
            yield return new WaitForSeconds(1.0f);
            count++;
        }

        while (SlingoKingdom.instance == null || SlingoKingdom.instance.currentGame == null)
        {
            yield return null;
        }

        // Score updates are subscribed only after the list exists, since OnUpdateScore indexes
        // into Objectives.
        yield return StartCoroutine(CreateObjectives());
               
        EventDispatcher.AddListener(SlingoEventType.UPDATE_SCORE, OnUpdateScore);

        yield return new WaitForSeconds(DelayUntilFirstObjectiveShown);

        if (Objectives.Count > 0)
        {
            CurrentIndex = 0;
            SetupObjective(Objectives[0], false);
            StartCoroutine(Appear());
            // Marked visible here, before Appear's tween ends, so a transition started just below
            // runs Disappear instead of skipping it.
            isVisible = true;
            // Catches up on score events that arrived during the delay, while CurrentIndex was
            // still -1 and no transition could start.
            if (TargetIndex > CurrentIndex && Animating == false)
            {
                StartCoroutine(TransitionToTargetObjective());
            }
        }
    }

    protected void OnDestroy()
    {
        EventDispatcher.RemoveListener(SlingoEventType.UPDATE_SCORE, OnUpdateScore);
        EventDispatcher.RemoveListener(SlingoEventType.SHOW_FINAL_SPINS, OnShowFinalSpins);
        EventDispatcher.RemoveListener(SlingoEventType.HIDE_FINAL_SPINS, OnHideFinalSpins);
    }

    protected void OnUpdateScore(IEvent e)
    {
        UpdateScoreEvent scoreEvent = (UpdateScoreEvent)e;

        CurrentScore = scoreEvent.Score;

        TargetIndex = GetObjectiveIndexByScore(CurrentScore);

        if (Animating == false && CurrentIndex >= 0)
        {
            StartCoroutine(TransitionToTargetObjective());
        }
    }

    /// <summary>
    /// Steps forward one objective at a time, playing the check mark for each one passed before
    /// showing the next; a lower target jumps straight back. TargetIndex is re-read on each pass,
    /// so scores arriving mid-animation extend the walk. With targets 10000, 15000 (friend), 20000,
    /// 30000 and a score of 22000, TargetIndex is 3. From 0 it ticks 10000, shows the friend, ticks
    /// it, shows 20000, ticks it and shows 30000.
    /// </summary>
    private IEnumerator TransitionToTargetObjective()
    {
        Animating = true;
        while (CurrentIndex != TargetIndex)
        {
            if (TargetIndex > CurrentIndex)
            {
                yield return StartCoroutine(CompleteObjective());
                CurrentIndex++;
            }
            else if (TargetIndex < CurrentIndex)
            {
                CurrentIndex = Mathf.Max(TargetIndex, 0);
            }

            yield return StartCoroutine(ChangeObjective());
        }

        Animating = false;

        yield return null;
    }

    private IEnumerator CompleteObjective()
    {
        // Acts on the objective on screen, which is the one at CurrentIndex before the increment.
        // A ringo completion also sends an analytics funnel event named "ringo_" plus the
        // objective's ringos value (0 for the first target), along with the spin count. High-score
        // objectives only get the check mark.
        if (currentScoreObjective.objectiveType == ScoreObjectiveType.Ringo)
        {
            DrareVanManager.Instance.PlayerLevelFunnelEvent("ringo_" + currentScoreObjective.ringos, SlingoKingdom.instance.currentGame.gameData.spins.Count);
            _nextRingoObjectiveController.SetComplete();
        }
        else if (currentScoreObjective.objectiveType == ScoreObjectiveType.Friend)
        {
            _passFriendObjectiveController.SetComplete();
        }

        AudioManager.instance.Play("GSKDialogGenericAction");
        CheckMark.SetActive(true);
        animator.SetTrigger("CheckMark");

        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.CheckMark"));
    }

    private IEnumerator ChangeObjective()
    {
        // Past the last objective there is nothing new to show, so the last one stays on screen
        // with its check mark.
        if (CurrentIndex >= Objectives.Count)
        {
            yield break;
        }

        yield return StartCoroutine(Disappear());

        ScoreObjective nextObjective = Objectives[CurrentIndex];
        // Computed because an objective can be shown after its score is already reached, such as
        // when OnHideFinalSpins restores an earlier index.
        bool objectiveComplete = CurrentScore >= nextObjective.score;

        SetupObjective(Objectives[CurrentIndex], objectiveComplete);
        yield return StartCoroutine(Appear());
    }

    protected IEnumerator Appear()
    {
        // Appear and Disappear both check isVisible, so a second call in a row does nothing.
        if(!isVisible)
        {
            NGUITools.SetActiveChildren(this.gameObject, true);

            AnimParentPanel.alpha = 0.0f;

            yield return StartCoroutine(AnimationUtils.PlayTweenAndWait(this, MainHOTween, InTransitionID));

            isVisible = true;
        }
    }

    protected IEnumerator Disappear()
    {
        if (isVisible)
        {
            yield return StartCoroutine(AnimationUtils.PlayTweenAndWait(this, MainHOTween, OutTransitionID));
            CheckMark.SetActive(false);
            isVisible = false;
        }
    }

    protected void SetupObjective(ScoreObjective objective, bool complete)
    {
        currentScoreObjective = objective;

        // Exactly one of the three panels is left active for each objective type.
        switch (objective.objectiveType)
        {
            case ScoreObjectiveType.Friend:
                NextRingo.SetActive(false);
                PassFriend.SetActive(true);
                HighScore.SetActive(false);
                _passFriendObjectiveController.SetupPassFriendObjective(objective.picture, objective.id, objective.friendName, objective.score, complete);
                break;

            case ScoreObjectiveType.Ringo:
                NextRingo.SetActive(true);
                PassFriend.SetActive(false);
                HighScore.SetActive(false);
                _nextRingoObjectiveController.SetupNextRingoObjective(objective.ringos, objective.score, complete);
                break;

            case ScoreObjectiveType.HighScore:
                NextRingo.SetActive(false);
                PassFriend.SetActive(false);
                HighScore.SetActive(true);
                _highScoreObjectiveController.SetupHighScoreObjective(objective.picture);
                break;
        }
    }

    protected IEnumerator CreateObjectives()
    {
        Objectives = new List<ScoreObjective>();

        // Fallback thresholds, used only when DataManager or its Slingo config is missing.
        int ringo1Score = 10000;
        int ringo2Score = 20000;
        int ringo3Score = 30000;

        com.pellano.slingo.data.GameData gameData;
        if (SlingoKingdom.instance != null && SlingoKingdom.instance.currentGame != null)
        {
            gameData = SlingoKingdom.instance.currentGame.gameData;
        }
        else
        {
            gameData = new com.pellano.slingo.data.GameData("L1");
        }

        if(DataManager.Instance != null && DataManager.Instance.GetSlingoConfig() != null)
        {
            com.pellano.slingo.data.LevelData levelData = gameData.LevelData;

            if (levelData.Stars.Count < 3)
            {
                Debug.LogError("levelData.Stars has less than 3 entries");
            }

            int availableStars = levelData.Stars.Count;

            // Each star's objective is cast to PointsObjectiveData, and a missing star gives a
            // threshold of 0.
            ringo1Score = availableStars > 0 ? ((com.pellano.slingo.data.objectives.PointsObjectiveData)levelData.Stars[0].Objective).Score : 0;
            ringo2Score = availableStars > 1 ? ((com.pellano.slingo.data.objectives.PointsObjectiveData)levelData.Stars[1].Objective).Score : 0;
            ringo3Score = availableStars > 2 ? ((com.pellano.slingo.data.objectives.PointsObjectiveData)levelData.Stars[2].Objective).Score : 0;
        }

        // Entries are appended in this order: ringo 1, a friend between ringo 1 and 2, ringo 2, a
        // friend between 2 and 3, ringo 3, then a friend and a high score above ringo 3.
        // GetObjectiveIndexByScore returns the first entry above the score, so reordering changes
        // which objective is shown.
        Objectives.Add(CreateRingoObjective(ringo1Score, 0));

        LeaderboardEntryData friend = popup.FindFriendWithScoreInRange(ringo1Score, ringo2Score);
        if (friend != null)
        {
            Objectives.Add(CreateFriendObjective(friend));
        }

        Objectives.Add(CreateRingoObjective(ringo2Score, 1)); 

        friend = popup.FindFriendWithScoreInRange(ringo2Score, ringo3Score);
        if (friend != null)
        {
            Objectives.Add(CreateFriendObjective(friend));
        }

        Objectives.Add(CreateRingoObjective(ringo3Score, 2));  

        List<LeaderboardEntryData> higherFriends = popup.FindFriendsWithScoreGreaterThan(ringo3Score);
        // Takes the last friend in the list returned above ringo 3 as the single extra friend
        // target.
        friend = higherFriends.Count > 0 ? higherFriends[higherFriends.Count - 1] : null;
        if (friend != null)
        {
            Objectives.Add(CreateFriendObjective(friend));
        }

        if (popup.GetSortedLeaderboardData().Count > 0)
        {
            // FindLast picks the last sorted entry above ringo 3, and its score becomes the
            // high-score target.
            LeaderboardEntryData player = popup.GetSortedLeaderboardData().FindLast(x => x.score > ringo3Score);
            if (player != null)
            {
                int highScore = player.score;
                Objectives.Add(CreateHighScoreObjective(highScore));
            }
        }
        // A single yield lets Initialize wait on this as a coroutine.
        yield return null;
    }

    protected ScoreObjective CreateRingoObjective(int score, int ringos)
    {
        ScoreObjective objective = new ScoreObjective();
        objective.objectiveType = ScoreObjectiveType.Ringo;
        objective.score = score;
        objective.ringos = ringos;
        return objective;
    }

    protected ScoreObjective CreateHighScoreObjective(int score)
    {
        ScoreObjective objective = new ScoreObjective();
        objective.objectiveType = ScoreObjectiveType.HighScore;
        objective.score = score;
        // The picture is fetched asynchronously with the signed-in Facebook user's id and set on
        // the objective when the fetch returns.
        GetFacebookProfileImage(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, objective);
        return objective;
    }

    protected ScoreObjective CreateFriendObjective(LeaderboardEntryData friend)
    {
        ScoreObjective objective = new ScoreObjective();
        objective.objectiveType = ScoreObjectiveType.Friend;
        objective.score = friend.score;

        // Only the text before the first space is kept, so a two-word name shows just its first
        // word. A name with no space is kept whole.
        string nameToSet = friend.name;
        int index = nameToSet.IndexOf(" ");
        if (index > -1)
        {
            nameToSet = friend.name.Substring(0, index);
        }

        objective.friendName = nameToSet;
        objective.id = friend.id;

        GetFacebookProfileImage(friend.id, objective);

        return objective;
    }

    private void GetFacebookProfileImage(string facebookID, ScoreObjective targetObjective)
    {
         NetworkWrapper.Instance.GetProfileImage(facebookID, (facebookId, texture) =>
            {
                OnProfileImageFetched(texture, targetObjective);
            });
    }

    private void OnProfileImageFetched(Texture texture, ScoreObjective targetObjective)
    {
        // A null texture leaves the picture unset. For friend objectives,
        // PassFriendObjectiveController then shows its default image.
        if (texture != null)
        {
            targetObjective.picture = texture;
        }
    }

    /// <summary>
    /// Returns the first index whose score is above the given score, or Objectives.Count when every
    /// target is reached. Reaching a score exactly counts as passed: with targets 10000, 20000 and
    /// 30000, a score of 20000 gives 2.
    /// </summary>
    private int GetObjectiveIndexByScore(int score)
    {
		int index = Objectives.Count;
        for(int i = 0; i < Objectives.Count; i++)
        {
            if (score < Objectives[i].score)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Returns the first ringo objective not yet reached by CurrentScore, or -1 when all ringo
    /// targets are met.
    /// </summary>
    private int GetNextRingoObjectiveIndex()
    {
        int index = -1;
        for (int i = 0; i < Objectives.Count; i++)
        {
            if (Objectives[i].objectiveType == ScoreObjectiveType.Ringo && CurrentScore < Objectives[i].score)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    private void OnShowFinalSpins(IEvent evt)
    {
        // Only friend and high-score objectives are swapped out, so final spins show the ringo
        // target still ahead. The old index is kept for OnHideFinalSpins.
        if (currentScoreObjective.objectiveType != ScoreObjectiveType.Ringo)
        {
            int targetIndex = GetNextRingoObjectiveIndex();
            if (targetIndex != -1 && targetIndex != CurrentIndex)
            {
                StoredIndex = CurrentIndex;
                CurrentIndex = targetIndex;
                StartCoroutine(ChangeObjective());
            }
        }
    }

    private void OnHideFinalSpins(IEvent evt)
    {
        // Restores the index saved by OnShowFinalSpins and clears it, so a second hide event
        // changes nothing.
        if (StoredIndex != -1)
        {
            CurrentIndex = StoredIndex;
            StoredIndex = -1;
            StartCoroutine(ChangeObjective());
        }
    }
}
