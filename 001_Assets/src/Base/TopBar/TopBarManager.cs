/*
 * Keeps the top bar's coin, golden-spinner and heart counters in step with the current player, and
 * runs the UI that hangs off them. Player and game events from EventDispatcher lead to UpdateText,
 * which reads the player from DataManager and redraws all three counters. A single coroutine,
 * guarded by updatingTime, counts down to the next heart and redraws the timer every second.
 * Collected reward objects fly to their icon; on arrival the reward is reported, counted in the
 * game data, animated and followed by a redraw. Store buttons open their dialogs, and a
 * reward-video button appears on map scenes when the coin balance is low.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using Holoville.HOTween.Core;

using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.engine.game.classic;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.challenge;
public class TopBarManager : MonoBehaviour
{
	public UILabel heartsLabel;
	public UILabel heartsTimerLabel;
	public TextAnimator coinTextAnimator;
	public TextAnimator SpinnerTextAnimator;
	public UIButton coinsButton;
	public UIButton goldsButton;
	public UIButton heartsButton;
	public Transform HeartsButtonDisabled;
	public UISprite coinIcon;
	public HOTweenComponent CoinTweenComponent;

	public UISprite spinnerIcon;
	public HOTweenComponent SpinnerTweenComponent;
	public GameObject heartIcon;
	public HOTweenComponent HeartTweenComponent;
	public HeartsHappyHourBanner HHHBanner;


	public ParticleSystem HeartParticleSystem;
	public ParticleSystem CoinParticleSystem;
	public ParticleSystem SpinnerParticleSystem;

	/// <summary>
	/// Set by OnLevelStart; while true, StartCollectReward only animates reward objects that are
	/// still active.
	/// </summary>
	private bool inGame;

	/// <summary>
	/// Guards AddListeners and RemoveListeners so that repeated calls from OnEnable, Initialize,
	/// OnDisable, OnDestroy and OnLevelComplete neither subscribe twice nor remove handlers that
	/// were never added.
	/// </summary>
	private bool addedListeners = false;

	private Player player;
	/// <summary>
	/// Seconds until the next heart, written by UpdateHeartTimeLeft; 0 together with a full heart
	/// count makes the timer read "FULL".
	/// </summary>
	private long heartRechargeTime;
	/// <summary>
	/// True while an UpdateHeartTimeLeft loop is running, so later calls return at once and never
	/// start a second countdown.
	/// </summary>
	private bool updatingTime;

	// The time interval(in seconds) after which to automatically increment the player's hearts
	private long heartRefillInterval;

	/// <summary>
	/// -1 means no spinner value has been seen yet, so the first UpdateSpinners call records the
	/// value without playing the award effect.
	/// </summary>
	private int PreviousSpinnerValue = -1;

	public GameObject RewardVideoCoin;
    public UIButton RewardVideoCoinButton;

    /// <summary>
    /// Fallback coin limit for the reward-video button, used when the server config has no usable
    /// threshold.
    /// </summary>
    private const long DEFAULT_REWARD_COIN_BALANCE_THRESHOLD = 12000;

	public void AddListeners()
	{
		if(!addedListeners)
		{
			EventDispatcher.AddListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
			EventDispatcher.AddListener(SlingoEventType.PLAYER_STATS_CHANGED, OnPlayerStatsChanged);
			EventDispatcher.AddListener(SlingoEventType.PLAYER_INVENTORY_CHANGED, OnPlayerInventoryChanged);
			EventDispatcher.AddListener(SlingoEventType.SHOW_HEART_STORE, OnHeartStore);
			EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnLevelComplete);
			EventDispatcher.AddListener(SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT, OnLevelStart);

			EventDispatcher.AddListener(SlingoEventType.PROMOTION_START, OnPromotionStarted);
			EventDispatcher.AddListener(SlingoEventType.PROMOTION_UPDATE, OnPromotionUpdated);

			EventDispatcher.AddListener(SlingoEventType.ADD_HEART, OnHeartAdded);

			if(coinsButton != null )
			{
				coinsButton.isEnabled = true;
				EventDelegate.Add(coinsButton.onClick, OnCoinStore);
			}

			if(goldsButton != null )
			{
				goldsButton.isEnabled = true;
				EventDelegate.Add(goldsButton.onClick, OnGoldenBallStore);
			}

			if (RewardVideoCoinButton != null)
			{
				EventDelegate.Add(RewardVideoCoinButton.onClick, OnRewardVideoButtonClicked);
			}
			addedListeners = true;
		}
	}

	/// <summary>
	/// Also turns off the coin and golden-ball buttons, so the top bar cannot be used while it is
	/// not listening.
	/// </summary>
	public void RemoveListeners()
	{
		if(addedListeners)
		{
			EventDispatcher.RemoveListener(SlingoEventType.ADD_HEART, OnHeartAdded);
			EventDispatcher.RemoveListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
			EventDispatcher.RemoveListener(SlingoEventType.PLAYER_STATS_CHANGED, OnPlayerStatsChanged);
			EventDispatcher.RemoveListener(SlingoEventType.PLAYER_INVENTORY_CHANGED, OnPlayerInventoryChanged);
			EventDispatcher.RemoveListener(SlingoEventType.SHOW_HEART_STORE, OnHeartStore);
			EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnLevelComplete);
			EventDispatcher.RemoveListener(SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT, OnLevelStart);

			EventDispatcher.RemoveListener(SlingoEventType.PROMOTION_START, OnPromotionStarted);
			EventDispatcher.RemoveListener(SlingoEventType.PROMOTION_UPDATE, OnPromotionUpdated);

			if (coinsButton != null)
			{
				coinsButton.isEnabled = false;
				EventDelegate.Remove(coinsButton.onClick, OnCoinStore);
			}

			if(goldsButton != null)
			{
				goldsButton.isEnabled = false;
				EventDelegate.Remove(goldsButton.onClick, OnGoldenBallStore);
			}

			if (RewardVideoCoinButton != null)
			{
				EventDelegate.Remove(RewardVideoCoinButton.onClick, OnRewardVideoButtonClicked);
			}

			addedListeners = false;
		}
	}

	public void Initialize(long heartRefillInterval)
	{
		// UpdateText runs first because it loads the player field, which the heart-timer check
		// below depends on.
		UpdateText();
		AddListeners();

		EventDispatcher.TriggerEvent(new RequestPromotionStatusEvent(PromotionType.HEARTS_HAPPY_HOUR));

		this.heartRefillInterval = heartRefillInterval;

		//re-wait if player is currently out of hearts
		if(heartsTimerLabel != null && player != null && GetHeartsToDisplay() <= Player.MAX_HEARTS)
		{
			StartCoroutine(UpdateHeartTimeLeft());
		}
	}

	public void OpenHeartStore()
	{
		OnHeartStore();
	}

	public void OnEnable()
	{
		AddListeners();
		// On the very first enable, OnEnable runs before Start, so player is still null and this
		// coroutine ends at once; Initialize starts the countdown again once the player is loaded.
		StartCoroutine(UpdateHeartTimeLeft());

		if(!ObjectUtils.IsNull(HHHBanner))
		{
			HHHBanner.Hide();
		}

		EventDispatcher.TriggerEvent(new RequestPromotionStatusEvent(PromotionType.HEARTS_HAPPY_HOUR));
	}

	public void OnDisable()
	{
		RemoveListeners();
		// disabling stops the heart timer's coroutine, so it may start again when enabled
		updatingTime = false;
	}

    private void Start()
    {
        HideRewardVideoButton();
        // The config value is given in milliseconds and is stored unconverted.
        Initialize(DataManager.Instance.GetSlingoConfig().HeartFillIntervalMs);
    }

    public void OnDestroy()
	{
		RemoveListeners();
	}

	// Display values Integer
	private void UpdateText()
	{
		player = DataManager.Instance.GetCurrentPlayer();

		if(player != null)
		{
			UpdateCoins();
			UpdateSpinners();
			UpdateHearts();
		}
	}

	private void TestSpinnerAward()
	{
		player.AddPremiumGold(1);
		UpdateSpinners();
	}

	private void UpdateCoins()
	{
		int coins = player.GetUsableBalance(CurrencyType.COINS);
		coinTextAnimator.UpdateValue(coins, true);
	}

	private void UpdateSpinners()
	{
		// Example: the previous value is 3 and the player now has 5, so the effect plays; if the
		// previous value is still -1, only the label changes.
		bool updateAwarded = (player.PremiumGold > PreviousSpinnerValue);

		if(SpinnerTextAnimator != null)
		{
			int spinners = player.GetUsableBalance(CurrencyType.PREMIUM_GOLD);
			SpinnerTextAnimator.UpdateValue(spinners, true);
		}

		if(updateAwarded && PreviousSpinnerValue != -1)
		{
			((ABSTweenComponent)SpinnerTweenComponent.generatedTweeners[0]).GoToAndPlay(0f) ;
			SpinnerParticleSystem.Play();
		}

		PreviousSpinnerValue = player.PremiumGold;
	}

	private void UpdateHearts()
	{
		int hearts = GetHeartsToDisplay();
		if(heartsLabel != null)
		{
			heartsLabel.text = hearts.ToString("N0");
		}

		if(heartsTimerLabel != null)
		{
			// The timer reads "FULL" only when the count is exactly at the maximum; every other
			// state shows the countdown.
			if(heartRechargeTime == 0 && hearts == Player.MAX_HEARTS)
			{
				heartsTimerLabel.text = "FULL";
			}
			else
			{
				// Example: 3725 seconds gives hours 1, min 2, sec 5, shown as "1:02:05"; the hours
				// are not padded.
				int seconds = (int) heartRechargeTime;
				int hours = seconds / 3600;
				int min = (seconds / 60) % 60;
				int sec = seconds % 60;

				heartsTimerLabel.text = hours + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
			}

			if(HeartsButtonDisabled != null)
			{
				// The overlay that disables the heart button is shown only while the displayed
				// hearts are at the maximum.
				HeartsButtonDisabled.gameObject.SetActive(hearts == Player.MAX_HEARTS);
			}
		}
	}

	private void StartCollectReward(CollectRewardType type, GameObject rewardObject = null)
	{
		// Outside a level any reward starts collecting; during a level the reward object must
		// exist and still be active.
		if(!inGame || (rewardObject != null && rewardObject.activeSelf))
		{
			StartCoroutine(CollectReward(type, rewardObject));
		}
	}

	private void TestCoinAward()
	{
		StartCoroutine(CollectReward(CollectRewardType.Coin, null));
	}

	private IEnumerator CollectReward(CollectRewardType type, GameObject rewardObject)
	{
		if(rewardObject != null)
		{
			Vector3 from = rewardObject.transform.position;
			Vector3 to = Vector3.zero;

			if(type == CollectRewardType.Coin)
			{
				to = coinIcon.transform.position;
			}
			else if(type == CollectRewardType.Spinner)
			{
				to = spinnerIcon.transform.position;
			}

			Vector3 diff = to - from;
			// Flight time grows with distance: a gap of 3 world units gives 1.5 seconds.
			float duration = diff.magnitude / 2f;

			// Only the X tween has a completion callback, so OnRewardMoveComplete runs once per
			// flight. The linear X tween combined with the InBack Y tween makes the object travel
			// along a curve.
			rewardObject.transform.DOMoveX(to.x, duration).SetEase(Ease.Linear).OnComplete( () => { OnRewardMoveComplete(type, rewardObject); } );
			rewardObject.transform.DOMoveY(to.y, duration).SetEase(Ease.InBack);
		}

		// CollectReward has to be an iterator to run under StartCoroutine; the movement itself is
		// handled by the tweens.
		yield return null;
	}

	private bool IsOriginFromSlingorama (string gameStateOrigin)
	{
		bool isFromSlingorama = false;

		// These are the two game-state names treated as bonus-round origins; their coins are added
		// to the game data below instead of being awarded right away.
		if (gameStateOrigin == "BonusDaubState" || gameStateOrigin == "BonusSpinState") {
			isFromSlingorama = true;
		}

		return isFromSlingorama;
	}

	private void OnRewardMoveComplete(CollectRewardType type, GameObject rewardObject)
	{
		if(type == CollectRewardType.Coin)
		{
			AudioManager.instance.Play("GSKCoinRewardTopBar");

			// The value starts at 1, is replaced by the game's default coin-symbol value when a
			// game is running, and is replaced again by the collector's own value when the object
			// carries a RewardCollector.
			int coinValue = 1;
			string gameStateOrigin = string.Empty;
			com.pellano.slingo.data.GameData gameData = null;

			if (SlingoKingdom.instance != null) {
				gameData = SlingoKingdom.instance.currentGame.gameData;
				coinValue = gameData.GetGameDefaultSymbolValue(SymbolType.SYM_COINS);
			}

			if (rewardObject != null)
			{
				RewardCollector rewardCollector = rewardObject.GetComponent<RewardCollector>();
				if(rewardCollector != null)
				{
					coinValue = (int)rewardCollector.value;
					gameStateOrigin = rewardCollector.GameStateOrigin;

					if(!IsOriginFromSlingorama(gameStateOrigin)) {
						string levelId = SlingoKingdom.instance.currentLevelId;
						// Challenge games credit the coins locally and tell the challenge manager;
						// other levels award them through the network call along with the level's
						// map id.
						if (SlingoKingdom.instance.currentGame is SlingoGameCharsChallenge) {	
							ChallengeManager manager = DataManager.Instance.ChallengeManager;
							Challenge challenge = manager.GetLastQueriedChallenge ();
							DataManager.Instance.AddCoins (coinValue, "challenge_reward", null);
							manager.ChallengeCoins (SlingoKingdom.instance.LevelToken, challenge.Id, rewardCollector.CoinAwardType, coinValue);	
						} else {
							NetworkWrapper.Instance.AwardCoins(
								SlingoKingdom.instance.LevelToken,
								levelId, DataManager.Instance.GetMapIdForLevel(levelId).ToString(),
								rewardCollector.CoinAwardType,  coinValue, rewardCollector.GameStateOrigin);
						}
					}
				}


				Destroy(rewardObject);
			}

			// Record how many coins the player receives to see how the coin economy is working.
			DrareVanManager.Instance.DispatchEconomyEvent(DrareVanManager.EconomyEventType.ECONOMY_TYPE_COINS, "gameplay_collect", coinValue, null);
			// Bonus-round coins skip the award calls above and are only added to
			// UnreportedCoinsGained.
			if (gameData != null && IsOriginFromSlingorama(gameStateOrigin)) {
				gameData.UnreportedCoinsGained += coinValue;
			}

			// A reward worth zero coins is still reported to the economy event, but it plays no
			// icon effect.
			if(coinValue > 0)
			{
				((ABSTweenComponent)CoinTweenComponent.generatedTweeners[0]).GoToAndPlay(0f);
				CoinParticleSystem.Play();
			}
		}
		else if(type == CollectRewardType.Spinner)
		{
			rewardObject.SendMessage("DespawnAnim", SendMessageOptions.DontRequireReceiver);
			AudioManager.instance.Play("GSKCoinRewardTopBar");

			// Gold follows the same order of defaults as coins: 1, then the free-spin symbol
			// value, then the collector's value.
			int goldValue = 1;
			com.pellano.slingo.data.GameData gameData = null;

			if (SlingoKingdom.instance != null) {
				gameData = SlingoKingdom.instance.currentGame.gameData;
				goldValue = gameData.GetGameDefaultSymbolValue(SymbolType.SYM_FREE_SPIN);
			}

			if (rewardObject != null)
			{
				var rewardCollector = rewardObject.GetComponent<RewardCollector>();
				if(rewardCollector != null)
				{
					goldValue = (int)rewardCollector.value;
				}
			}

			DrareVanManager.Instance.DispatchEconomyEvent(DrareVanManager.EconomyEventType.ECONOMY_TYPE_GOLD, "gameplay_collect", goldValue, null);
			if (gameData != null) {
				gameData.GoldGained += goldValue;
			}

			if(goldValue > 0)
			{
				((ABSTweenComponent)SpinnerTweenComponent.generatedTweeners[0]).GoToAndPlay(0f);
				SpinnerParticleSystem.Play();
			}
		}

		// After either reward type, other listeners are told the currency changed and the counters
		// are read again from the player.
		EventDispatcher.TriggerEvent(new ImpliedCurrencyChangedEvent());
		UpdateText();
	}

	private void OnPlayerInventoryChanged(IEvent e)
	{
		UpdateText();
	}

	private void OnCoinStore()
	{
		bool storeSelected = false;
		// If no default coin store is found, the player sees the not-online dialog instead.
		Store store = PurchaseManager.instance.GetStoreById("coin_store_default");
		if (store != null)
		{               
			GameObject storeDialog = PopupManager.Instance.RequestPushDialog(DialogType.COIN_STORE);
			StoreCoinRefillPopup scr = storeDialog.GetComponent<StoreCoinRefillPopup>();
			scr.SetCoinQuantity( DataManager.Instance.GetCurrentPlayer().Coins );
			storeSelected = true;
		}

		if (storeSelected == false)
		{
			// Not Online Dialog
			PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
		}               
	}

	private void OnPlayerDataChanged(IEvent e)
	{
		UpdateText();
		// Calling this while a countdown is already running is harmless, because updatingTime
		// makes the new call end at once.
		StartCoroutine(UpdateHeartTimeLeft());
		ShowRewardVideoButtonIfConditionsMet();
	}

	private void OnPlayerStatsChanged(IEvent e)
	{
		PlayerStatsChangedEvent playerStatsEvent = e as PlayerStatsChangedEvent;
		// The reward is collected first; the heart button and counters are then refreshed from a
		// freshly loaded player.
		StartCollectReward(playerStatsEvent.rewardType, playerStatsEvent.collectObject);

		player = DataManager.Instance.GetCurrentPlayer();

		if(player != null)
		{
			if(heartsButton != null)
			{
				// The heart button cannot be pressed while the displayed hearts are at or above
				// the maximum; below that it is enabled and the countdown is restarted.
				if(GetHeartsToDisplay() >= Player.MAX_HEARTS)
				{
					heartsButton.isEnabled = false;
				}
				else
				{
					heartsButton.isEnabled = true;
					StartCoroutine(UpdateHeartTimeLeft());
				}
			}
			UpdateText();
		}
		ShowRewardVideoButtonIfConditionsMet();
	}

	private void OnHeartAdded(IEvent e)
	{
		((ABSTweenComponent)HeartTweenComponent.generatedTweeners[0]).GoToAndPlay(0f) ;
		HeartParticleSystem.Play();
	}

	/// <summary>
	/// Shows the reward video button if the player is at the world map screen, the reward video placement
	/// type is enabled at the server config and has videos to offer to the player and if the player coin
	/// balance is below the DEFAULT_REWARD_COIN_BALANCE_THRESHOLD or the
	/// REWARD_VIDEO_COIN_BALANCE_THRESHOLD is defined at the server configuration otherwise hides the button.
	/// </summary>
	private void ShowRewardVideoButtonIfConditionsMet ()
	{
		RewardAdsManager rewardAdsManager = RewardAdsManager.Instance;
		if (DataManager.Instance.IsCurrentSceneAMap() && rewardAdsManager.AreRewardAdsEnabled (RewardAdPlacementType.COIN_STORE)
			&& rewardAdsManager.IsRewardVideoAvailable (RewardAdPlacementType.COIN_STORE)) {

			long balanceThreshold = DEFAULT_REWARD_COIN_BALANCE_THRESHOLD;

			try {
				ServerConfig serverConfig = DataManager.Instance.serverConfig;
				// A missing key or a value that cannot be parsed leaves the default threshold in
				// place.
				balanceThreshold = Convert.ToInt64(serverConfig [ServerConfigEnum.REWARD_VIDEO_COIN_BALANCE_THRESHOLD.ToString()]);
			}
			catch(KeyNotFoundException) {}
			catch(FormatException) {}

			// The comparison is inclusive: with the default threshold, 12000 coins shows the
			// button and 12001 hides it.
			if (player.Coins <= balanceThreshold) {
				ShowRewardVideoButton ();	
			} else {
				HideRewardVideoButton ();
			}
		} else {
			HideRewardVideoButton ();
		}
	}

	private void ShowRewardVideoButton()
    {
        // The activeSelf check means the "Open" trigger fires only when the button changes from
        // hidden to shown.
        if (!RewardVideoCoin.activeSelf)
        {
            RewardVideoCoin.SetActive(true);
            RewardVideoCoinButton.enabled = true;
            Animator rewardVideoCoinAnimator = RewardVideoCoin.GetComponentInChildren<Animator>();
            rewardVideoCoinAnimator.SetTrigger("Open");
        }
    }

    private void HideRewardVideoButton()
    {
        if (RewardVideoCoin.activeSelf)
        {
            Animator rewardVideoCoinAnimator = RewardVideoCoin.GetComponentInChildren<Animator>();
            // The "Close" trigger is set and the object is deactivated in the same call.
            rewardVideoCoinAnimator.SetTrigger("Close");
            RewardVideoCoinButton.enabled = false;
            RewardVideoCoin.SetActive(false);
        }
    }

    private void OnRewardVideoButtonClicked()
    {
        RewardAdsManager.Instance.ShowRewardVideo(RewardAdPlacementType.COIN_STORE, "rewarded_video_top_bar_map");
    }

	private void OnGoldenBallStore()
	{
		// Check if able to use the golden spinner / store on this platform
		if(PurchaseManager.instance.IsAbleToUseGoldenSpinnerStore())
		{
			PopupManager.Instance.RequestPushDialog (DialogType.STORE);
		}
		else
		{
			// Not Online Dialog
			PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
		}
	}

	private void OnHeartStore()
	{
		bool storeSelected = false;
		// The heart store dialog needs both the default heart store and a StoreHeartRefillPopup
		// component; if either is missing, the not-online dialog is pushed.
		Store store = PurchaseManager.instance.GetStoreById("heart_store_default");
		if (store != null)
		{               
			GameObject storeDialog = PopupManager.Instance.RequestPushDialog(DialogType.HEART_STORE);
			StoreHeartRefillPopup scr = storeDialog.GetComponent<StoreHeartRefillPopup>();
			if(scr != null)
			{
				scr.SetPurchaseItems(store.GetItems());
				storeSelected = true;
			}
		}

		if (storeSelected == false)
		{
			// Not Online Dialog
			PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
		} 

	}

	/// <summary>
	/// Matches the event handler signature so that the SHOW_HEART_STORE event can open the store.
	/// </summary>
	private void OnHeartStore(IEvent e)
	{
		OnHeartStore();
	}

	private IEnumerator UpdateHeartTimeLeft()
	{
		if(player != null && !updatingTime)
		{
			updatingTime = true;
			while(GetHeartsToDisplay() < Player.MAX_HEARTS && heartsTimerLabel != null)
			{
				// Fetch the current heart time from Player.
				heartRechargeTime = ((player.GetNextHeartTime() / 1000) - TimeUtils.PredictedRealTimeSecs());

				// Once the time has run out, DataManager is told on every tick until the heart
				// count rises and the loop ends.
				if(heartRechargeTime <= 0)
				{
					DataManager.Instance.HeartTimerComplete();
				}
				UpdateHearts();

				yield return new WaitForSeconds(1f);
			}

			// When the loop ends, the time is cleared and the counters are redrawn so a full count
			// reads "FULL", and the guard is released for the next countdown.
			heartRechargeTime = 0;
			UpdateText();
			updatingTime = false;
		}
	}

	/**
	 * Calculate how many hearts should be displayed for the user.
	 * If the player is on the Bonus Spins level, show an additional heart if the user has less than the maximum.
	 */
	private int GetHeartsToDisplay () {
		int hearts = player.Hearts;
		// Only the scene whose name matches SceneMode.ClassicMode gets the extra heart. Example: 3
		// hearts are shown as 4 there, while a full count stays unchanged.
		if (Application.loadedLevelName == SceneMode.ClassicMode.ToString()) {
			if (hearts < Player.MAX_HEARTS) {
				hearts++;
			}
		}
		return hearts;
	}

	private void OnPromotionStarted(IEvent evt)
	{
		PromotionStartEvent pEvt = (PromotionStartEvent)evt;
		if(pEvt.Promotion == PromotionType.HEARTS_HAPPY_HOUR && (!ObjectUtils.IsNull(HHHBanner)))
		{
			// The banner is given the promotion's end time in milliseconds.
			HHHBanner.BeginPromotion(pEvt.PromotionEndTimeMS);
		}
	}

	private void OnPromotionUpdated(IEvent evt)
	{
		PromotionUpdateEvent pEvt = (PromotionUpdateEvent)evt;
		if(pEvt.Promotion == PromotionType.HEARTS_HAPPY_HOUR && (!ObjectUtils.IsNull(HHHBanner)))
		{
			// An update restarts the banner with the new end time, using the same call as a start.
			HHHBanner.BeginPromotion(pEvt.PromotionEndTimeMS);
		}
	}

	private void OnLevelComplete(IEvent evt)
	{
		// Completing a level detaches all listeners and disables the store buttons; the next
		// OnEnable or Initialize attaches them again.
		RemoveListeners();
	}

	private void OnLevelStart(IEvent evt)
	{
		inGame = true;
	}
}
