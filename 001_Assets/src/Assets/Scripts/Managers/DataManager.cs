using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Facebook.MiniJSON;
using com.pellano.challenge;
using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using com.pellano.slingo.player;

/// <summary>
/// Holds the game's state across scenes: the current player (from the server, kept locally encrypted), the config and
/// server config, the current scene and level, the map's node order, gifts, level leaderboards, and the level start and
/// result. It hosts the live ChallengeManager.
/// </summary>
public class DataManager : BaseManager
{
    private const string playerSavePath = "data-002.txt";
    private const string userIdSavePath = "data-003.txt";
    private const string giftHistoryKey = "giftHistory";
    private const long dayMs = 24L * 60 * 60 * 1000;
    private const float lowFPS = 20f;
    private const float fpsSampleSecs = 2f;

    private static readonly byte[] saveKey = Encoding.UTF8.GetBytes("SAVE_KEY_PLACEHOLDER");

    public static DataManager Instance { get; private set; }

    public delegate void FPSEventHandler();
    public event FPSEventHandler LowFPSEvent;
    public event FPSEventHandler RestoredFPSEvent;

    public ServerConfig serverConfig = new ServerConfig();
    public LevelResultNotification lastResultNotification;
    /// <summary>The stars the last played level had before that play.</summary>
    public int prevRingosNumber;

    public SceneMode CurrentScene { get; set; }
    public string CurrentLevelId { get; set; }
    public bool IsNewPlayer { get; set; }
    public bool IsMenuOn { get; set; }
    public ChallengeManager ChallengeManager { get; private set; }
    public Dictionary<PowerupType, int> PowerupsPurchased { get; set; }

    private Player currentPlayer;
    private SlingoConfig slingoConfig;
    private List<LeaderboardEntryData> levelOriginalLeaderboard;
    private List<LeaderboardEntryData> levelCurrentLeaderboard;
    private Dictionary<string, object> giftHistory;
    private DateTime levelStartTime;
    private bool savePending;
    private bool isLowFPS;
    private int fpsFrames;
    private float fpsTime;

    private void Awake() {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        IsNewPlayer = !File.Exists(SavePath(playerSavePath));
        currentPlayer = LoadPlayerData();
        serverConfig.LoadFromDisk();
        giftHistory = Json.Deserialize(PlayerPrefs.GetString(giftHistoryKey, "{}")) as Dictionary<string, object>;
    }

    private void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    private void Update() {
        fpsFrames++;
        fpsTime += Time.unscaledDeltaTime;
        if (fpsTime < fpsSampleSecs) {
            return;
        }
        bool low = fpsFrames / fpsTime < lowFPS;
        fpsFrames = 0;
        fpsTime = 0f;
        if (low != isLowFPS) {
            isLowFPS = low;
            FPSEventHandler handler = low ? LowFPSEvent : RestoredFPSEvent;
            if (handler != null) {
                handler();
            }
        }
    }

    #region Initialization
    public override IEnumerator Initialize() {
        return Initialize(ConfigManager.Instance.Config);
    }

    /// <summary>Takes the config, loads the player saved on this device and refreshes it from the server.</summary>
    public IEnumerator Initialize(SlingoConfig config) {
        slingoConfig = config;
        if (currentPlayer != null) {
            currentPlayer.Destroy();
        }
        currentPlayer = LoadPlayerData();
        if (ChallengeManager == null) {
            ChallengeManager = gameObject.AddComponent<ChallengeManager>();
        }

        FetchPlayerDataRequest request = NetworkWrapper.Instance.FetchPlayerData();
        while (!request.IsDone) {
            yield return null;
        }
        SavePlayerData(false);
        isInitialized = true;
    }

    public IEnumerator WaitInitialized() {
        while (!isInitialized) {
            yield return null;
        }
    }
    #endregion

    #region Player and config
    public Player GetCurrentPlayer() {
        return currentPlayer;
    }

    public SlingoConfig GetSlingoConfig() {
        return slingoConfig ?? ConfigManager.Instance.Config;
    }

    /// <summary>The user id of the last Facebook login on this device, or "".</summary>
    public string LoadUserIdData() {
        return ReadSaved(userIdSavePath) ?? string.Empty;
    }

    /// <summary>Writes the player now, or on the next frame when deferred (several changes, one write).</summary>
    public void SavePlayerData(bool deferred) {
        if (deferred) {
            StartCoroutineSavePlayerData();
            return;
        }
        if (currentPlayer == null) {
            return;
        }
        WriteSaved(playerSavePath, currentPlayer.SerializeDataToString());
        FbUserInfo facebookUser = currentPlayer.facebookData.PlayerInfo;
        if (facebookUser != null && !string.IsNullOrEmpty(facebookUser.id)) {
            WriteSaved(userIdSavePath, facebookUser.id);
        }
    }

    public void StartCoroutineSavePlayerData() {
        if (!savePending) {
            savePending = true;
            StartCoroutine(SavePlayerDataNextFrame());
        }
    }

    private IEnumerator SavePlayerDataNextFrame() {
        yield return null;
        savePending = false;
        SavePlayerData(false);
    }

    public void DeleteLocalPlayerData() {
        File.Delete(SavePath(playerSavePath));
        File.Delete(SavePath(userIdSavePath));
        if (currentPlayer != null) {
            currentPlayer.Destroy();
        }
        currentPlayer = new Player();
        IsNewPlayer = true;
    }

    private Player LoadPlayerData() {
        Player player = new Player();
        string saved = ReadSaved(playerSavePath);
        if (saved != null) {
            player.ReadDataFromString(saved);
        }
        return player;
    }

    private static string SavePath(string file) {
        return Path.Combine(Application.persistentDataPath, file);
    }

    private static string ReadSaved(string file) {
        try {
            return File.Exists(SavePath(file)) ? EncryptionUtils.BetterDecryptText(File.ReadAllText(SavePath(file)), saveKey) : null;
        } catch (Exception e) {
            Debug.LogWarning("DataManager: cannot read " + file + ": " + e.Message);
            return null;
        }
    }

    private static void WriteSaved(string file, string text) {
        File.WriteAllText(SavePath(file), EncryptionUtils.BetterEncryptText(text, saveKey, null));
    }
    #endregion

    #region Currency
    public void AddCoins(int amount, string source, Dictionary<string, string> parameters = null) {
        currentPlayer.AddCoins(amount);
        DrareVanManager.Instance.DispatchEconomyEvent(DrareVanManager.EconomyEventType.ECONOMY_TYPE_COINS, source, amount, parameters);
        OnCurrencyChanged();
    }

    public void AddPremiumGold(int amount, string source, Dictionary<string, string> parameters = null) {
        currentPlayer.AddPremiumGold(amount);
        DrareVanManager.Instance.DispatchEconomyEvent(DrareVanManager.EconomyEventType.ECONOMY_TYPE_GOLD, source, amount, parameters);
        OnCurrencyChanged();
    }

    /// <summary>The heart timer ran out: one heart more, and the next one due an interval later.</summary>
    public void HeartTimerComplete() {
        long nextHeartTime = currentPlayer.GetNextHeartTime();
        currentPlayer.AddHearts(1);
        currentPlayer.SetNextHeartTimeMS(nextHeartTime + GetSlingoConfig().HeartFillIntervalMs);
        EventDispatcher.TriggerEvent(new AddHeartEvent());
        OnCurrencyChanged();
    }

    private void OnCurrencyChanged() {
        EventDispatcher.TriggerEvent(new PlayerStatsChangedEvent());
        SavePlayerData(true);
    }

    /// <summary>Counts the (UTC) days played in a row: one more on the next day, back to 1 after a day missed; a new day resets the daily reward.</summary>
    public void UpdateConsecutiveDays() {
        Player player = currentPlayer;
        long nowMs = TimeUtils.PredictedRealTimeSecs() * 1000L;
        string lastAdjustment = player.GetStat(PlayerStatCodes.LAST_CONSECUTIVE_DAY_ADJUSTMENT_TIME);
        int days = Math.Max(1, Convert.ToInt32(player.GetStat(PlayerStatCodes.CONSECUTIVE_DAYS)));

        long daysSince = lastAdjustment == null ? -1 : nowMs / dayMs - Convert.ToInt64(lastAdjustment) / dayMs;
        if (daysSince != 0) {
            days = daysSince == 1 ? days + 1 : 1;
            player.SetStat(PlayerStatCodes.CONSECUTIVE_DAYS, days.ToString());
            player.SetStat(PlayerStatCodes.LAST_CONSECUTIVE_DAY_ADJUSTMENT_TIME, nowMs.ToString());
            player.SetStat(PlayerStatCodes.LAST_DAILY_RESET, nowMs.ToString());
        }
        player.SetConsecutiveDays(days);
    }
    #endregion

    #region Scenes and map nodes
    public bool IsCurrentSceneAMap() {
        return CurrentScene.ToString().StartsWith(SceneMode.MapMode.ToString());
    }

    /// <summary>The node's place on the maps (levels and gates in map order), -1 if it is not on them.</summary>
    public int GetLevelIndexById(string levelId) {
        return GetSlingoConfig().MapNodes.IndexOf(levelId);
    }

    /// <summary>The node at that place on the maps, "" past the ends.</summary>
    public string GetLevelIdByIndex(int index) {
        List<string> nodes = GetSlingoConfig().MapNodes;
        return index >= 0 && index < nodes.Count ? nodes[index] : string.Empty;
    }

    /// <summary>The furthest node the player reached: an unlocked level or the level behind an unlocked gate, or a gate after a won level.</summary>
    public int GetLastUnlockedLevelIndex() {
        List<ServerLevelData> levels = currentPlayer.MapStateData.levelData;
        List<string> nodes = GetSlingoConfig().MapNodes;
        int last = 0;
        for (int i = 0; i < nodes.Count; i++) {
            string nodeId = nodes[i];
            ServerGateData gateBefore = i > 0 && nodes[i - 1].StartsWith("G") ? currentPlayer.GetGateDataViaId(nodes[i - 1]) : null;
            bool reached = nodeId.StartsWith("G")
                ? i > 0 && levels.Exists(level => level.id == nodes[i - 1] && level.maxStars > 0)
                : levels.Exists(level => level.id == nodeId && !level.locked) || (gateBefore != null && !gateBefore.locked);
            if (reached) {
                last = i;
            }
        }
        return last;
    }

    /// <summary>The level after this one on the maps (gates skipped), or "".</summary>
    public string GetNextLevelId(string levelId) {
        return FindLevel(GetLevelIndexById(levelId), 1);
    }

    /// <summary>The level before this one on the maps (gates skipped), or "".</summary>
    public string GetPreviousLevelId(string levelId) {
        return FindLevel(GetLevelIndexById(levelId), -1);
    }

    private string FindLevel(int index, int step) {
        if (index < 0) {
            return string.Empty;
        }
        string nodeId;
        do {
            index += step;
            nodeId = GetLevelIdByIndex(index);
        } while (nodeId.StartsWith("G"));
        return nodeId;
    }

    /// <summary>The level's number; 0 for none (a new player has no level reached yet).</summary>
    public int GetLevelIdAsInt(string levelId) {
        return levelId == null ? 0 : StringUtils.NodeIdToInt(levelId);
    }

    public int GetCurrentLevelIdAsInt() {
        return GetLevelIdAsInt(CurrentLevelId);
    }

    /// <summary>The map holding the node; map 1 for a node not on the maps (a challenge level).</summary>
    public int GetMapIdForLevel(string levelId) {
        int index = GetLevelIndexById(levelId);
        foreach (KeyValuePair<int, MapData> map in GetSlingoConfig().MapData.OrderBy(map => map.Key)) {
            if (index < map.Value.nodeCount) {
                return map.Key;
            }
            index -= map.Value.nodeCount;
        }
        return 1;
    }
    #endregion

    #region Gifts
    /// <summary>A new gift of that type (Gift's constants) to send as a Facebook app request.</summary>
    public Gift GetGiftByType(int giftType) {
        return new Gift(giftType, 1, Localization.Get("default_dialog_title"), Localization.Get("gift_request_" + Gift.GetGiftString(giftType).ToLower()));
    }

    /// <summary>A friend gets one gift of a type a day.</summary>
    public bool CanGiftFriendByGiftType(int giftType, string friendId) {
        object sentMs;
        return !giftHistory.TryGetValue(giftType + ":" + friendId, out sentMs)
            || TimeUtils.PredictedRealTimeSecs() * 1000L - Convert.ToInt64(sentMs) >= dayMs;
    }

    public List<FbUserInfo> GetEligibleFriendsForGiftType(List<FbUserInfo> friends, int giftType) {
        return friends.FindAll(friend => CanGiftFriendByGiftType(giftType, friend.id));
    }

    /// <summary>A gift of that type was sent to these friends.</summary>
    public void RecordGiftSent(int giftType, List<string> friends) {
        long nowMs = TimeUtils.PredictedRealTimeSecs() * 1000L;
        foreach (string friendId in friends) {
            giftHistory[giftType + ":" + friendId] = nowMs;
        }
        PlayerPrefs.SetString(giftHistoryKey, Json.Serialize(giftHistory));
    }
    #endregion

    #region Leaderboards
    /// <summary>The level's leaderboard before it was played.</summary>
    public void SetLevelOriginalLeaderboard(List<LeaderboardEntryData> leaderboard) {
        levelOriginalLeaderboard = leaderboard;
    }

    public List<LeaderboardEntryData> GetLevelOriginalLeaderboard() {
        return levelOriginalLeaderboard;
    }

    /// <summary>The level's leaderboard after it was played.</summary>
    public void SetLevelCurrentLeaderboard(List<LeaderboardEntryData> leaderboard) {
        levelCurrentLeaderboard = leaderboard;
    }

    public List<LeaderboardEntryData> GetLevelCurrentLeaderboard() {
        return levelCurrentLeaderboard;
    }
    #endregion

    #region Level start and result
    /// <summary>The level began (the server was told by SlingoKingdom): it costs a heart unless waived.</summary>
    public void ProcessLevelStart() {
        SlingoKingdom kingdom = SlingoKingdom.instance;
        levelStartTime = TimeUtils.PredictedRealDateTime();
        if (!kingdom.IsChallenge) {
            currentPlayer.LastPlayedLevelId = CurrentLevelId;
            currentPlayer.LastPlayedMap = GetMapIdForLevel(CurrentLevelId);
        }
        if (!kingdom.HeartCostOnCurrentGameWaived()) {
            if (currentPlayer.Hearts >= Player.MAX_HEARTS) {
                currentPlayer.SetNextHeartTimeMS(TimeUtils.PredictedRealTimeSecs() * 1000L + GetSlingoConfig().HeartFillIntervalMs);
            }
            currentPlayer.AddHearts(-1);
        }
        OnCurrencyChanged();
    }

    /// <summary>
    /// The level ended: its result becomes lastResultNotification (shown on the map), the player gets its stars, coins
    /// and spinners, a won level opens the next node, and the server is told (ChallengeManager for a challenge).
    /// </summary>
    public void ProcessLevelResult(SlingoGame game) {
        SlingoKingdom kingdom = SlingoKingdom.instance;
        GameData gameData = game.gameData;
        RoundEndBIData roundData = DrareVanManager.Instance.RoundEndBIData;
        int stars = game.PlayerQuit ? 0 : gameData.GetStarsEarned();
        LevelResult result = new LevelResult(kingdom.currentLevelId, stars, gameData.GetCurrentScore(), roundData.PatternComplete,
            roundData.FullCard > 0, gameData.SlingosEarned);
        roundData.Success = result.Win;
        roundData.Ringos = stars;
        roundData.Score = result.Points;
        roundData.TotalSpinsUsed = gameData.getSpinCount();
        int[] goals = gameData.GetStarPointThresholds();
        roundData.NextGoal = stars < goals.Length ? goals[stars] : 0;

        Dictionary<string, int> currencyEarned = new Dictionary<string, int>();
        currencyEarned[CurrencyType.COINS.ToString()] = gameData.UnreportedCoinsGained;
        currencyEarned[CurrencyType.PREMIUM_GOLD.ToString()] = gameData.GoldGained;
        game.HasLevelEnded = true;

        if (kingdom.IsChallenge) {
            Challenge challenge = kingdom.ActiveChallenge;
            LevelResultNotification notification = new LevelResultNotification(result, ResultNotificationType.CHALLENGE_COMPLETED);
            lastResultNotification = notification;
            ChallengeScoreResults score = new ChallengeScoreResults();
            score.Score = result.Points;
            score.RingosEarned = stars;
            score.CoinsEarned = gameData.UnreportedCoinsGained;
            score.SpinnersEarned = gameData.GoldGained;
            ChallengeManager.ChallengeEnd(kingdom.LevelToken, currentPlayer, challenge.Id, score, challenge, () => notification.challenge = challenge);
        } else {
            ServerLevelData levelData = currentPlayer.GetLevelDataViaId(result.Id);
            prevRingosNumber = levelData.maxStars;
            for (int i = prevRingosNumber; i < stars; i++) {
                currencyEarned[CurrencyType.COINS.ToString()] += gameData.LevelData.Stars[i].GetSumOfRewardType(RewardType.REW_COINS);
            }
            currentPlayer.AddLevelResult(result);
            currentPlayer.AddRingos(Math.Max(0, stars - prevRingosNumber));

            string nextNodeId = GetSlingoConfig().GetNextMapNodeId(result.Id);
            bool newNode = result.Win && prevRingosNumber == 0 && nextNodeId != null;
            if (newNode && nextNodeId.StartsWith("L")) {
                currentPlayer.GetLevelDataViaId(nextNodeId).locked = false;
            }
            lastResultNotification = new LevelResultNotification(result, newNode ? ResultNotificationType.NEW_LEVEL : ResultNotificationType.NEW_HIGHSCORE);

            Dictionary<string, object> inventoryUsed = new Dictionary<string, object>();
            foreach (KeyValuePair<PowerupType, int> powerup in roundData.PowerupsUsed) {
                inventoryUsed[powerup.Key.ToString()] = powerup.Value;
            }
            NetworkWrapper.Instance.LevelEnd(kingdom.LevelToken, result, GetMapIdForLevel(result.Id).ToString(), currencyEarned,
                new Dictionary<string, int>(), inventoryUsed, levelStartTime);
        }

        roundData.CoinsWon = currencyEarned[CurrencyType.COINS.ToString()];
        DrareVanManager.Instance.DispatchRoundEndEvent(kingdom.currentLevelId);

        currentPlayer.AddCoins(currencyEarned[CurrencyType.COINS.ToString()]);
        currentPlayer.AddPremiumGold(currencyEarned[CurrencyType.PREMIUM_GOLD.ToString()]);
        SavePlayerData(false);
    }
    #endregion
}
