/*
 * A scene-level singleton that builds and runs one Slingo level. Start copies the static
 * InitParams, waits for DataManager to initialize, loads the player and config, then calls
 * BeginNewGame. BeginNewGame creates a fresh SlingoEngine, state machine and game, opens a level
 * token with the challenge manager or the network wrapper, updates round and analytics data, and
 * finally switches to InitState. StartBonusGame swaps in a bonus game when the engine offers one.
 * Update shows the quit confirmation on Escape, and OnDestroy disposes the powerup manager, game
 * and state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using com.pellano.challenge;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.engine.game.classic;
using com.pellano.slingo.log;
using com.pellano.slingo.player;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.states;
using com.pellano.slingo.engine;
using DG.Tweening;

public class SlingoKingdom : MonoBehaviour
{

	public class InitData
	{
		public string LevelId;
		public LevelData LevelData;
		public Challenge ActiveChallenge;
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; powerups and UI controllers reach the game through
	/// it.
	/// </summary>
	public static SlingoKingdom instance;

	/// <summary>
	/// Start copies its three fields, so it must be assigned before this component starts.
	/// </summary>
	public static InitData InitParams;
	public Player currentPlayer;
	public SlingoConfig slingoConfig;
	public SlingoGame currentGame { get; private set; }
	public string currentLevelId { get; protected set; }
	public LevelToken LevelToken { get; protected set; }
	public LevelData CurrentLevelData { get; protected set; }
	public Challenge ActiveChallenge { get; protected set; }
	public bool IsChallenge { get { return ActiveChallenge != null; } }
	public ElreviaStateMachine GameStateMachine { get; private set; }

	private SlingoEngine slingoEngine;
	private ElreviaStateMachine stateManager;

	public PowerupManager powerupManager;

	private void Awake()
	{
		instance = this;
		ActiveChallenge = null;

		powerupManager = new PowerupManager();
	}

	private void OnDestroy()
	{
		powerupManager.Destroy();
		EndGame();
		instance = null;

	}

	private void Update()
	{
		// Escape does nothing while any popup is open or the menu is on. A waived heart cost
		// switches the dialog to the no-heart-loss variant.
		if (Input.GetKeyDown(KeyCode.Escape) && PopupManager.Instance.PopupCount() == 0 && !DataManager.Instance.IsMenuOn)
		{
			var popup = PopupManager.Instance.RequestPushDialog(DialogType.CONFIRM_QUIT);
			var confirmQuitPopup = popup.GetComponent<ConfirmQuitController>();
			QuitConfirmType confirmType = QuitConfirmType.LEVEL;
			if (HeartCostOnCurrentGameWaived()) confirmType = QuitConfirmType.LEVEL_NO_HEARTS_LOSS; 
			confirmQuitPopup.Configure(confirmType);
		}
	}


	private IEnumerator Start()
	{
		currentLevelId = InitParams.LevelId;
		CurrentLevelData = InitParams.LevelData;
		ActiveChallenge = InitParams.ActiveChallenge;

		// Wait until the DataManager finish creating the player
		yield return StartCoroutine(DataManager.Instance.WaitInitialized());

		currentPlayer = DataManager.Instance.GetCurrentPlayer();
		slingoConfig = DataManager.Instance.GetSlingoConfig();
		// Tweener was exploding because it was reaching max number in list so this will auto kill ones that have the same id
		HOTween.EnableOverwriteManager(true);

		BeginNewGame();
		DrareVanManager.Instance.LoadingFinishEvent(DataManager.Instance.CurrentScene.ToString());
	}

	private void IncrementRoundId()
	{
		int roundId = 0;
		string roundIdStr = currentPlayer.GetSessionStat(SessionStatCodes.ROUND_ID);
		if (!string.IsNullOrEmpty(roundIdStr))
		{
			// An empty or missing stat starts the count at 0, so the first round becomes 1; a
			// stored value that is not a number makes int.Parse throw.
			roundId = int.Parse(roundIdStr);
		}

		roundId++;
		currentPlayer.SetSessionStat(SessionStatCodes.ROUND_ID, roundId.ToString());
	}

	public void BeginNewGame()
	{
		// Created before either branch because StartNewGameByLevelId does nothing while
		// slingoEngine is null.
		slingoEngine = new SlingoEngine(new UnityLogger());
		IncrementRoundId();

		RewardAdsManager.Instance.ResetCount(RewardAdPlacementType.LAST_SPINS);

		// If we have a challenge START LevelToken with challenge and contain items to purchase
		if (IsChallenge)
		{
			// The challenge branch builds its own state machine and builds the game from
			// CurrentLevelData instead of a level id.
			GameStateMachine = new ElreviaStateMachine();
			currentGame = slingoEngine.CreateChallengeGameWithLevelData(CurrentLevelData, slingoConfig);
			currentGame.HasLevelEnded = false;
		}
		else
		{
			StartNewGameByLevelId(currentLevelId, slingoConfig);
		}

		DrareVanManager.Instance.DispatchRoundStartEvent(DataManager.Instance.GetCurrentPlayer(), currentLevelId);

		List<int> powerupsEquipped = currentPlayer.GetBallPacksEquipped();

		// A challenge game registers the token with the challenge manager using the last queried
		// challenge. Any other game gets a new GUID token and reports the level start through
		// NetworkWrapper, along with the player's balances, purchases, equipped packs and
		// heart-waiver flag.
		if (currentGame is SlingoGameCharsChallenge)
		{
			LevelToken = new LevelToken();
			ChallengeManager challengeManager = DataManager.Instance.ChallengeManager;
			var challenge = challengeManager.GetLastQueriedChallenge();
			challengeManager.ChallengeStart(LevelToken, challenge.Id, currentPlayer.GetItemsToPurchase());
		}
		else
		{
			LevelToken = new LevelToken(Guid.NewGuid().ToString());
		    currentGame.HeartCostWaivedForHeartsHappyHour = PromotionModule.IsPromotionActive(PromotionType.HEARTS_HAPPY_HOUR);
			NetworkWrapper.Instance.LevelStart(
					LevelToken,
					currentLevelId,
					DataManager.Instance.GetMapIdForLevel(currentLevelId).ToString(),
					currentPlayer.Coins, currentPlayer.Hearts,
					currentPlayer.PremiumGold,
					currentPlayer.GetItemsToPurchase(),
					powerupsEquipped,
                    currentGame.HeartCostWaivedForHeartsHappyHour);
		}

		// A null or empty equipped list sends no usage event; otherwise the count is reported
		// under PUP_EXTRA_PLAY.
		if (powerupsEquipped != null && powerupsEquipped.Count > 0)
		{
			DrareVanManager.Instance.DispatchPowerupUsageEvent(PowerupType.PUP_EXTRA_PLAY.ToString(), powerupsEquipped.Count);
		}

		DataManager.Instance.ProcessLevelStart();
		// Cleared only after both level-start paths above have read the items to purchase.
		currentPlayer.ClearItemsToPurchase();

		DrareVanManager.Instance.RoundEndBIData.Reset();
		// A stored max score above zero marks this round as a replay.
		DrareVanManager.Instance.RoundEndBIData.IsReplay = currentPlayer.GetLevelDataViaId(currentLevelId).maxScore > 0;
		DrareVanManager.Instance.RoundEndBIData.RoundId = currentPlayer.GetRoundId();

		EventDispatcher.TriggerEvent(new ChangeGameStateEvent("InitState"));
	}

	public void StartBonusGame()
	{
		// When CreateBonusGame returns null, the current game is kept. A SlingoGameClassicBonus
		// game goes to BonusSpinState and anything else goes to ResultState.
		currentGame = slingoEngine.CreateBonusGame(currentGame) ?? currentGame;
		EventDispatcher.TriggerEvent(new ChangeGameStateEvent(currentGame is SlingoGameClassicBonus ? "BonusSpinState" : "ResultState"));
	}

	public void ResetGame()
	{
		// Reuses the current engine, config and level id; the player is re-initialized after the
		// new game exists.
		StartNewGameByLevelId(currentLevelId, slingoConfig);
		currentPlayer.Initialize();
	}

	public void StartNewGameByLevelId(string levelId, SlingoConfig conf)
	{
		// Does nothing without a config or an engine, so it depends on BeginNewGame having created
		// the engine.
		if (conf != null && slingoEngine != null)
		{
			try
			{
				GameStateMachine = new ElreviaStateMachine();
				currentGame = slingoEngine.CreateGame(levelId, conf);
				currentGame.HasLevelEnded = false;
			} catch (System.Collections.Generic.KeyNotFoundException e) {
				Debug.LogError("Level id " + levelId + " not found in config file: " + e);
			}
		}
	}

	public void StartNewGameByLevelData(LevelData levelData, SlingoConfig conf)
	{
		GameStateMachine = new ElreviaStateMachine();
		currentGame = slingoEngine.CreateGameWithLevelData(levelData, conf);
		currentGame.HasLevelEnded = false;
	}

	void EndGame()
	{
		// The null checks let this run when either object is already gone, and nulling both stops
		// a second call from disposing them again.
		if (currentGame != null)
		{
			currentGame.Dispose();
			currentGame = null;
		}

		if (GameStateMachine != null)
		{
			GameStateMachine.Dispose();
			GameStateMachine = null;
		}
	}

    public bool HeartCostOnCurrentGameWaived()
    {
        bool result = false;
        bool heartHappyHourWaived = (currentGame != null && currentGame.HeartCostWaivedForHeartsHappyHour); 
        // Challenges always waive the heart cost; other games follow the happy-hour flag, which
        // counts as false when no game exists.
        result = IsChallenge ? true : heartHappyHourWaived;
        return result;
    }
}
