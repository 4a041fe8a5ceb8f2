/*
 * Base for level popups that show a per-level friends leaderboard. Configure(levelId) runs a fixed
 * order: look up level data, create the leaderboard, hand it to the DialogController, then run the
 * base Configure, which fades the popup in. After the fade, and whenever friend data arrives, it
 * asks the server for the level leaderboard, at most once per 120 seconds and only while logged
 * in. The response becomes up to 20 entries: scored friends known locally, then non-app friends
 * picked at random as padding. These are stored in leaderboardData and pushed to the controller.
 * It also decides whether to trigger an ad event after a level.
 */
using System;
using UnityEngine;
using com.pellano.slingo.data;
using System.Collections.Generic;
using Facebook.Unity;
using com.pellano.slingo.events;
using com.pellano.slingo.player;

public abstract class BaseLevelPopup : BasePopup
{
    /// <summary>
    /// Caps both how many server rows are read and how many entries the list may hold after
    /// padding.
    /// </summary>
    private const int LEADERBOARD_COUNT = 20;
    private const long LEADERBOARD_FETCH_INTERVAL_SECS = 120;

    public GameObject leaderboardPrefab;
    public Transform leaderboardTransformL;
    public Transform leaderboardTransformP;
    private GameObject leaderboard;
    protected LevelData levelData;
    protected ServerLevelData levelResult;
    protected string levelId;
    protected List<LeaderboardEntryData> leaderboardData;
    protected LeaderboardController leaderboardController;
    
    /// <summary>
    /// Starts at 0, so the first logged-in fetch passes the check; each accepted fetch moves it 120
    /// seconds past the current time.
    /// </summary>
    private long nextLeaderboardSecs;

    
    /// <summary>
    /// Undone in RemoveEventListeners, which BasePopup calls from OnDestroy.
    /// </summary>
    protected void Awake()
    {
        // Listeners
        EventDispatcher.AddListener(SlingoEventType.SERVER_FRIEND_DATA_RETRIEVED, OnFriendDataRetrieved);
    }

    protected override void RemoveEventListeners()
    {
        base.RemoveEventListeners();
        // Listeners
        EventDispatcher.RemoveListener(SlingoEventType.SERVER_FRIEND_DATA_RETRIEVED, OnFriendDataRetrieved);
    }

    public override void OnClose()
    {
        AudioManager.instance.Play("GSKGenericClick");
        base.OnClose();
    }

    /// <summary>
    /// The order matters: ConfigureDialogController reads the controller created just before it,
    /// and the base Configure calls FetchPanels, which needs that controller so the leaderboard's
    /// panels fade with the popup.
    /// </summary>
    public void Configure(string levelId)
    {
        ConfigureLevelData(levelId);
        ConfigureLeaderboardController();
        ConfigureDialogController();
        Configure();
    }

    protected virtual void ConfigureLevelData(string levelId)
    {
        this.levelId = levelId;
        // A null id leaves levelData and levelResult as they were; an id missing from the config
        // still fetches the player's result.
        if(levelId != null) {
            if(DataManager.Instance.GetSlingoConfig().Levels.ContainsKey(levelId))
            {
                levelData = DataManager.Instance.GetSlingoConfig().Levels[levelId];
            }
            
            Player player = DataManager.Instance.GetCurrentPlayer();
            levelResult = player.GetLevelDataViaId(levelId);
        }
    }
    
    protected virtual void ConfigureLeaderboardController()
    {
        // Outside play mode no leaderboard is created and leaderboardController stays null, which
        // the later null checks allow for.
        if (Application.isPlaying)
        {
            leaderboard = Instantiate(leaderboardPrefab);
            // Parenting it under the popup lets FetchPanels find its UIPanels and removes it along
            // with the popup.
            leaderboard.transform.parent = this.transform;
            leaderboard.transform.localScale = Vector3.one;
            leaderboardController = leaderboard.GetComponent<LeaderboardController>();
        }
    }

    protected virtual void ConfigureDialogController()
    {
        DialogController dialogController = GetComponent<DialogController>();
        if (dialogController != null)
        {
            dialogController.SetLeaderboard(leaderboardController);
        }
        else
        {
            Debug.LogError("No DialogController found on dialog");
        }
    }

    protected override void OnFadeInComplete()
    {
        base.OnFadeInComplete();
        // The fetch waits until the fade-in has finished.
        FetchLevelLeaderboard(levelId, MapManager.instance.MapId.ToString());
    }
    
    public void FetchLevelLeaderboard(string levelId, string mapId)
    {
        if (FB.IsLoggedIn)
        {
            double tempTime = TimeUtils.UnixTimeStamp();

            // Example: with nextLeaderboardSecs 0 and now 1000, it fetches and sets 1120; a call
            // at 1100 is skipped and one at 1121 fetches again.
            if(tempTime > nextLeaderboardSecs)
            {
                // The window advances before the request is sent, so a slow or failed response
                // still blocks a retry until it passes.
                nextLeaderboardSecs = (long)tempTime + LEADERBOARD_FETCH_INTERVAL_SECS;

                NetworkWrapper.Instance.LevelLeaderboard(levelId, mapId, OnLeaderBoardData);
            }
        }
    }
    
    protected void ConfigureLeaderboard()
    {
        // Needs an active controller and both anchor transforms; otherwise the data stays stored
        // but isn't shown.
        if (leaderboardController != null && leaderboardController.gameObject != null && leaderboardController.gameObject.activeSelf && leaderboardTransformL != null && leaderboardTransformP != null)
        {
            Player currentPlayer = DataManager.Instance.GetCurrentPlayer();

            // determine whether we have permission to access friend data
            bool userFriendsPermission = false;

            if (currentPlayer.facebookData != null)
            {
                userFriendsPermission = false;

                // Permission counts as granted when a "user_friends" key exists, whatever its
                // value.
                foreach (KeyValuePair<string, string> permission in currentPlayer.facebookData.Permissions)
                {
                    if (permission.Key == "user_friends")
                    {
                        userFriendsPermission = true;
                    }
                }
            }

            leaderboardController.Configure(
                leaderboardData, 
                leaderboardTransformL.position, 
                leaderboardTransformP.position, 
                FB.IsLoggedIn, 
                userFriendsPermission);
        }
    }
    
    protected override void FetchPanels()
    {
        base.FetchPanels();

        // Get panels for leaderboard
        if (leaderboardController != null)
        {
            // Added after the base panels so the fade alpha also covers the leaderboard.
            panels.AddRange(leaderboardController.GetComponentsInChildren<UIPanel>());
        }
    }
    
    public void EnableLeaderboard(bool enable)
    {
        if (leaderboardController == null)
        {
            return;
        }
        
        leaderboardController.gameObject.SetActive(enable);

        // When logged in, configuration waits for OnLeaderBoardData; when logged out, it runs at
        // once with whatever leaderboardData holds.
        if(enable && FB.IsLoggedIn == false)
        {
            ConfigureLeaderboard();
        }
    }
    
    public void ClearLeaderboard()
    {
        leaderboardController.ClearEntries();
    }
    
    protected virtual void OnLeaderBoardData(List<object> data) {

        List<LeaderboardEntryData> leaderboardEntries = new List<LeaderboardEntryData>();

        NetworkWrapper networkSingleton = NetworkWrapper.Instance;
        DataManager dataSingleton = DataManager.Instance;
        Player player = (dataSingleton == null) ? null : dataSingleton.GetCurrentPlayer();

        if (data != null) {
            if (data.Count > 0) {
                // Only the first 20 rows are examined, so rejected rows shrink the list instead of
                // letting later rows in. Example: 25 rows, 3 of them unscored among the first 20,
                // leaves at most 17 entries.
                int count = Mathf.Min(data.Count, LEADERBOARD_COUNT);
                
                for (int i = 0; i < count; i++) {
                    Dictionary<string, object> entry = data[i] as Dictionary<string, object>;

                    // if the score is greater than zero and we have a dictionary
                    if (entry != null && entry.ContainsKey("score") && Convert.ToInt64(entry["score"]) > 0)
                    {
                        string friendId = entry["friendId"].ToString();

                        // need to remove the Facebook: prefix if a previous API call used it
                        if(string.IsNullOrEmpty(friendId))
                        {
                            continue;
                        }
                        else
                        {
                            friendId = friendId.Replace("Facebook:", string.Empty);
                        }

                        FbUserInfo friendData = null;

                        // The player's own row uses their own profile; other rows use the cached
                        // friend lookup, and a row whose info stays null is dropped.
                        if (friendId != AccessToken.CurrentAccessToken.UserId)
                        {
                            if (networkSingleton != null) 
                            {
                                friendData = networkSingleton.GetFriendById(friendId);
                            }
                        } 
                        else if (player != null) 
                        {
                            friendData = player.facebookData.PlayerInfo;
                        }

                        // if the user is on the same platform and known locally
                        if(friendData != null)
                        {
                            // init a new LeaderboardEntryData for each entry in the data

                            LeaderboardEntryData tempData = new LeaderboardEntryData();
                            // The server's place becomes the entry's global ranking.
                            tempData.globalRanking = Convert.ToInt32(entry["place"]);
                            tempData.name = friendData.name;
                            tempData.id = friendId;
                            tempData.score = Convert.ToInt32(entry["score"]);
                            tempData.picture = friendData.image;
                            
                            leaderboardEntries.Add(tempData);
                        }
                    }
                }
            }
        }

        // We want to show the leaderboard regardless of whether the user has friends with high scores for the level
        if (leaderboardEntries.Count < LEADERBOARD_COUNT)
        {
            List<FbUserInfo> nonAppFriends = player.facebookData.NonAppFriends;

            // fill it will friends who do not have high scores
            if (player.facebookData.NonAppFriends.Count > 0)
            {
                // Works on a copy so the removals below leave the player's list intact.
                List<FbUserInfo> nonAppFriendsToAdd = nonAppFriends.GetRange(0, nonAppFriends.Count);

                // Example: 17 entries and 10 non-app friends gives min(20 - 17, 10) = 3 to add.
                int numFriendsToAdd = Mathf.Min(LEADERBOARD_COUNT - leaderboardEntries.Count, nonAppFriendsToAdd.Count);
                
                System.Random rand = RandomProvider.GetThreadRandom();
                
                // The pre-decrement runs the body exactly numFriendsToAdd times.
                while (--numFriendsToAdd >= 0)
                {
                    // Picks without replacement: the chosen friend is removed, so none appears
                    // twice.
                    int index = rand.Next() % nonAppFriendsToAdd.Count;
                    
                    FbUserInfo friendData = nonAppFriendsToAdd[index];
                    nonAppFriendsToAdd.RemoveAt(index);
                    
                    LeaderboardEntryData tempData = new LeaderboardEntryData();
                    // -1 marks a padding entry with no ranking; its score keeps the default.
                    tempData.globalRanking = -1;
                    tempData.name = friendData.name;
                    tempData.id = friendData.id;
                    tempData.picture = friendData.image;
                    
                    leaderboardEntries.Add(tempData);
                }
            }
        }

        // store the friends entry data
        leaderboardData = leaderboardEntries;

        ConfigureLeaderboard ();
    }

    /// <summary>
    /// Ads follow the current scene being a map. That is overridden to no ad when the next node id
    /// starts with "G", is "G1" or has gate unlocking enabled, and the player can afford its
    /// unlock.
    /// </summary>
    protected void ShowAdMobAds()
    {
        MapManager mapManager = MapManager.instance;
        bool levelCompletedNextUnlocked = DataManager.Instance.IsCurrentSceneAMap();
        SlingoConfig elreviaConfig = DataManager.Instance.GetSlingoConfig();
        string nextMapNodeId = elreviaConfig.GetNextMapNodeId(levelId);
        
        // If we have unlocked a ringo we don't show ads
        if (nextMapNodeId.StartsWith("G"))
        {
            if (nextMapNodeId == "G1" || mapManager.IsRingoGateUnlockingEnabled(nextMapNodeId))
            {
                if(mapManager.CanPlayerAffordRingoUnlock(nextMapNodeId))
                {
                    levelCompletedNextUnlocked = false;
                }
            }
        }
        
        if(levelCompletedNextUnlocked)
        {
            EventDispatcher.TriggerEvent(new ShowAdEvent());
        }
    }

    private void OnFriendDataRetrieved(IEvent evt)
    {
        // This still goes through the 120-second throttle, so an event soon after a fetch does
        // nothing.
        FetchLevelLeaderboard(levelId, MapManager.instance.MapId.ToString());
    }
}
