/*
 * Sends the game's server requests through one component that survives scene loads. Callers build
 * a request and hand it to Send, which files it either in a one-at-a-time request queue or in an
 * operations list. Update drains both, one coroutine at a time under the sending flag: it prefers
 * a batched Resume of the operations when online, and otherwise posts the head of the request
 * queue. Answers pass through Receive to the request handler, whose callbacks here mostly merge
 * the server's player block through ApplyPlayerData and fire events. Nothing queued is sent until
 * Initialize's session start sets the token and the initialized flag.
 */
global using NetworkWrapper = com.pellano.network.NetworkWrapper;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.MiniJSON;
using Facebook.Unity;
using TelmeVan.Core;
using TelmeVan.Development.MCM;
using com.pellano.challenge;
using com.pellano.network.request;
using com.pellano.slingo;
using com.pellano.elrevia.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.utils;

namespace com.pellano.network
{
	/// <summary>
	/// The game's door to its server (and, through FacebookManager, to Facebook): requests go one at a time, in order; operations are batched into one "resume" call (queue on, or kept while offline).
	/// </summary>
	public class NetworkWrapper : MonoBehaviour
	{
		/// <summary>
		/// Appended to serverUrl. Initialize makes that address end with a slash, so the full
		/// address is the server root plus this path.
		/// </summary>
		private const string RESUME_PATH = "slingo/game/service/resume.json";
		/// <summary>
		/// Wait used only between tries in Post, never before the first try.
		/// </summary>
		private const float RETRY_DELAY_SECS = 2f;
		/// <summary>
		/// While offline, Update asks the checker at most once per this many seconds of Time.time.
		/// </summary>
		private const float OFFLINE_CHECK_INTERVAL_SECS = 10f;

		private static NetworkWrapper instance;

		/// <summary>
		/// Created on first access as a component on a new GameObject that survives scene loads.
		/// Later accesses return the same component.
		/// </summary>
		public static NetworkWrapper Instance {
			get {
				if (instance == null) {
					GameObject go = new GameObject("NetworkWrapper");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<NetworkWrapper>();
				}
				return instance;
			}
		}

		private readonly FacebookManager facebookManager = new FacebookManager();
		private readonly RequestHandlerMiniJson requestHandler = new RequestHandlerMiniJson();
		/// <summary>
		/// Posted one at a time from the head. An entry leaves the list only after its Post
		/// finishes, so it stays at the head while it is retried.
		/// </summary>
		private readonly List<AbstractElreviaGameRequest> requests = new List<AbstractElreviaGameRequest>();
		/// <summary>
		/// Requests that carry an operation, held for Resume to send together. Resume removes only
		/// the count it sent, so entries added meanwhile wait for the next batch.
		/// </summary>
		private readonly List<AbstractElreviaGameRequest> operations = new List<AbstractElreviaGameRequest>();
		private string serverUrl;
		private string uid;
		private string swrveId;
		private string playerToken;
		private bool initialized;
		/// <summary>
		/// True while a Post or Resume coroutine runs. Update starts nothing new until it clears,
		/// which keeps requests in order.
		/// </summary>
		private bool sending;
		/// <summary>
		/// Time.time of the next offline check. It starts at 0, so the first Update while offline
		/// checks at once.
		/// </summary>
		private float nextConnectionCheck;
		/// <summary>
		/// Seconds on the predicted real clock. FetchPlayerData answers that arrive before this
		/// time are dropped; 0 blocks nothing.
		/// </summary>
		private long blockPlayerDataUntilSecs;
		/// <summary>
		/// Share id, sender id and source, in that order, until SendClaimShareRequest uses and
		/// clears them. A new claim overwrites one not yet sent.
		/// </summary>
		private string[] pendingShare;
		/// <summary>
		/// -1 until first needed; then the group from SystemUtils is read once and cached.
		/// </summary>
		private int rolloutGroup = -1;

		public bool IsOnline { get; private set; }
		public bool IsUpdateRequired { get; private set; }
		public bool IsFirstTimeInMap { get; set; }
		public bool IsPellaNoAnalyticsPluginReady { get; private set; }
		public bool DetailedFriendDataRetrieved { get; private set; }
		public InternetConnectionChecker ConnectionChecker { get; private set; }

		/// <summary>On for the share of players in the server's rollout (experimental.serverqueue.rollout), or by tweak.</summary>
		public bool EnableExperimentalServerRequestQueue {
			get {
				// Example: with rollout 25, group 10 gives true and group 30 gives false. With
				// rollout 0 the group is never read and the result is false. The rollout result is
				// only the default passed to the tweak.
				int rollout = DataManager.Instance.serverConfig.GetValue<int>(ServerConfig.EXPERIMENTAL_SERVER_QUEUE_ROLLOUT, 0);
				if (rolloutGroup < 0 && rollout > 0) {
					rolloutGroup = SystemUtils.GetRolloutGroup();
				}
				return Tweaks.GetBool("enableExperimentalServerQueue", rollout > 0 && rolloutGroup < rollout);
			}
		}

		private string FacebookAppId {
			get { return Tweaks.Get("fbAppId", string.Empty); }
		}

		private void Awake() {
			IsFirstTimeInMap = true;
			// IsOnline starts from device reachability alone. The checker made here has no URL, so
			// its checks only re-read reachability until InitializeConnectionChecking replaces it.
			IsOnline = Application.internetReachability != NetworkReachability.NotReachable;
			InitializeConnectionChecking(null, null);
			EventDispatcher.AddListener(SlingoEventType.CONSUME_INVENTORY_EXTERNAL, OnConsumeInventoryExternal);
			EventDispatcher.AddListener(SlingoEventType.ADD_TUTORIAL_INVENTORY_EXTERNAL, OnAddTutorialInventoryExternal);
			EventDispatcher.AddListener(SlingoEventType.REQUEST_FACEBOOK_PERMISSIONS, OnRequestFacebookPermissions);
		}

		private void OnDestroy() {
			EventDispatcher.RemoveListener(SlingoEventType.CONSUME_INVENTORY_EXTERNAL, OnConsumeInventoryExternal);
			EventDispatcher.RemoveListener(SlingoEventType.ADD_TUTORIAL_INVENTORY_EXTERNAL, OnAddTutorialInventoryExternal);
			EventDispatcher.RemoveListener(SlingoEventType.REQUEST_FACEBOOK_PERMISSIONS, OnRequestFacebookPermissions);
		}

		private void Update() {
			// While offline, polls the checker every OFFLINE_CHECK_INTERVAL_SECS. The answer
			// arrives later through SetOnline, not in this frame.
			if (!IsOnline && Time.time >= nextConnectionCheck) {
				nextConnectionCheck = Time.time + OFFLINE_CHECK_INTERVAL_SECS;
				ConnectionChecker.CheckInternetConnection();
			}
			// Before Initialize succeeds, while a coroutine runs, or while the blockRequestQueue
			// tweak is on, requests only accumulate.
			if (sending || !initialized || Tweaks.GetBool("blockRequestQueue", false)) {
				return;
			}
			// Kept operations go first, and only when online. While offline the plain queue is
			// still tried, and the outcome of each Post sets the online state again.
			if (operations.Count > 0 && IsOnline) {
				StartCoroutine(Resume());
			} else if (requests.Count > 0) {
				// Only the head is started. It leaves the list when its Post ends, so a later
				// frame picks the next one.
				StartCoroutine(Post(requests[0]));
			}
		}

		#region Start-up
		/// <summary>Starts the session (InitiateRequest) and keeps its token; onFail runs if the server cannot be reached.</summary>
		public IEnumerator Initialize(string server, string uid, SlingoConfig config, string swrveId, Action onSuccess, Action onFail) {
			// The gameServer tweak overrides the given address. The slash lets relative paths be
			// appended directly: a server of "host" gives "host/" plus the request's path.
			serverUrl = Tweaks.Get("gameServer", server);
			if (!serverUrl.EndsWith("/")) {
				serverUrl += "/";
			}
			this.uid = uid;
			this.swrveId = swrveId;
			// Posts directly rather than through Send, because the queue holds everything until
			// the flag is set. It waits for the post to finish before choosing onSuccess or onFail
			// from initialized, which only OnInitiated sets.
			yield return StartCoroutine(Post(CreateInitiateRequest()));
			Action done = initialized ? onSuccess : onFail;
			if (done != null) {
				done();
			}
		}

		public bool IsInitialized() {
			return initialized;
		}

		private InitiateRequest CreateInitiateRequest() {
			InitiateRequest request = new InitiateRequest(OnInitiated, null);
			request.Platform = SystemUtils.GetPlatformString();
			request.ClientVersion = Application.version;
			request.NetworkUID = uid;
			request.SwrveId = swrveId;
			// With a Facebook login, the access token and its user id are sent. Otherwise the
			// token is empty and the alternate id is null.
			request.AuthToken = FB.IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : string.Empty;
			request.AltUID = FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null;
			return request;
		}

		private void OnInitiated(AbstractElreviaGameRequest request, Dictionary<string, object> json) {
			// A failed start leaves initialized false and playerToken unchanged, so Update keeps
			// holding the queue.
			if (!(bool)json["success"]) {
				return;
			}
			// The session token that every later Post and Resume sends. A later initiate, such as
			// after a Facebook login, replaces it.
			playerToken = (string)json["game_session"];
			IsUpdateRequired = json.ContainsKey("updateRequired") && (bool)json["updateRequired"];
			// Syncs the clock from the top-level server time first. ApplyPlayerData then syncs
			// again from the player block's time, if it has one.
			SyncTime(json["serverTimeMS"]);
			initialized = true;
			ApplyPlayerData(json);
		}

		/// <summary>
		/// Creates the Swrve component once, with a persistent device id as its user id and this
		/// game's listeners. Later calls only return the SDK's user id.
		/// </summary>
		public string InitializeSwrve(SlingoConfig config) {
			if (SwrveComponent.Instance == null) {
				GameObject go = new GameObject("SwrveComponent");
				DontDestroyOnLoad(go);
				SwrveComponent swrve = go.AddComponent<SwrveComponent>();
				swrve.Config.UserId = SystemUtils.GetOrGeneratePersistentId();
				swrve.SDK.GlobalMessageListener = new SwrveMessageListener();
				swrve.SDK.GlobalCustomButtonListener = new SwrveButtonListener();
				swrve.SDK.PushNotificationListener = new SwrvePushNotificationListener();
				swrve.Init(0, string.Empty);
			}
			return SwrveComponent.Instance.SDK.UserId;
		}

		public void InitializePellaNoAnalytics(SlingoConfig config) {
			IsPellaNoAnalyticsPluginReady = true;
		}

		/// <summary>The heartbeat: fetching url must answer text. Without a url the device's reachability decides.</summary>
		public void InitializeConnectionChecking(string url, string text) {
			// Each call builds a new checker and subscribes SetOnline to it. From then on, Update
			// polls the new checker.
			ConnectionChecker = new InternetConnectionChecker(url, text);
			ConnectionChecker.ConnectionCheckedEvent += SetOnline;
			// Without a URL no check starts here. IsOnline changes only later, through Update's
			// offline polling or a request's outcome.
			if (!string.IsNullOrEmpty(url)) {
				ConnectionChecker.CheckInternetConnection();
			}
		}

		/// <summary>
		/// Waits frame by frame until online, then until Facebook initialization completes. Player
		/// data is fetched only when a login already exists.
		/// </summary>
		public IEnumerator InitializeFacebookOnceOnline() {
			while (!IsOnline) {
				yield return null;
			}
			FacebookManager.FBAsyncResult result = facebookManager.Initialize(FacebookAppId);
			while (!result.IsCompleted) {
				yield return null;
			}
			if (FB.IsLoggedIn) {
				facebookManager.FetchFacebookPlayerData(OnFacebookPlayerInfo);
			}
		}

		private void SetOnline(bool online) {
			// Fires InternetConnectionChangeEvent only on a change, so repeated equal results from
			// Post, Resume or the checker stay silent.
			if (IsOnline != online) {
				IsOnline = online;
				EventDispatcher.TriggerEvent(new InternetConnectionChangeEvent(online));
			}
		}
		#endregion

		#region Transport
		private void Send(AbstractElreviaGameRequest request) {
			// A request goes to operations only if it carries an operation, the
			// blockResumeRequests tweak is off, and either the experimental queue is on or the
			// device is offline. All others join the plain queue. For example, an operation sent
			// while online with the queue off is posted alone.
			bool operation = request.GetRequestOperation() != null && !Tweaks.GetBool("blockResumeRequests", false);
			(operation && (EnableExperimentalServerRequestQueue || !IsOnline) ? operations : requests).Add(request);
		}

		private static bool Reached(WWW www) {
			// A response with a STATUS header counts as reaching the server, whatever its HTTP
			// code. A response without it counts as unreached.
			return www.responseHeaders.ContainsKey("STATUS");
		}

		/// <summary>Posts one request; a request that is not disposable is tried again, an operation is kept while offline.</summary>
		private IEnumerator Post(AbstractElreviaGameRequest request) {
			sending = true;
			// Example: a request that is neither disposable nor disposable after retry, and never
			// reaches the server, is posted three times with two 2-second waits between the tries.
			int tries = request.IsDisposable ? 1 : request.IsDisposableAfterRetry ? 2 : 3;
			WWW www = null;
			// Stops as soon as a try reaches the server, so an answer that arrived with an error
			// is not retried.
			for (int i = 0; i < tries && (www == null || !Reached(www)); i++) {
				if (www != null) {
					yield return new WaitForSeconds(RETRY_DELAY_SECS);
				}
				// Parameters are rebuilt for each try with the current token.
				www = new WWW(serverUrl + request.relativePath, request.GetParameters(playerToken));
				yield return www;
			}
			// The last try's outcome sets the online state. One unreached request can mark the
			// game offline, which sends later operations to the batch list.
			SetOnline(Reached(www));
			// Removed whether or not it got through, so this queue never posts the same request
			// twice.
			requests.Remove(request);
			// An unreached operation that is not disposable moves to the operations list, and its
			// callbacks wait for Resume. Everything else is answered now, including the error of a
			// failed post.
			if (!Reached(www) && !request.IsDisposable && request.GetRequestOperation() != null && !Tweaks.GetBool("blockResumeRequests", false)) {
				operations.Add(request);
			} else {
				Receive(request, www.text, www.error);
			}
			sending = false;
		}

		/// <summary>Sends the kept operations in one call; the answer holds one result per operation, in order.</summary>
		private IEnumerator Resume() {
			sending = true;
			// A snapshot of the list. Operations added while waiting for the answer are not part
			// of this call and are not removed by it.
			List<AbstractElreviaGameRequest> batch = new List<AbstractElreviaGameRequest>(operations);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["operations"] = batch.Select(r => (object)r.GetRequestOperation()).ToList();
			WWWForm form = new WWWForm();
			form.AddField("game_session", playerToken);
			// The token goes as its own field. The operations JSON passes through
			// NetworkData.PrepareDataToSend before posting.
			form.AddField("data", NetworkData.PrepareDataToSend(Json.Serialize(data)));
			WWW www = new WWW(serverUrl + RESUME_PATH, form);
			yield return www;
			SetOnline(Reached(www));
			// When the call is not reached, nothing is removed and no callback runs. SetOnline has
			// just marked the game offline, so Update holds the whole batch until the checker
			// reports online again.
			if (Reached(www)) {
				operations.RemoveRange(0, batch.Count);
				Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;
				// Results pair with the batch by index. With 3 operations and 2 results, the third
				// gets an empty answer text, as does every entry when "results" is missing.
				List<object> results = json != null && json.ContainsKey("results") ? (List<object>)json["results"] : new List<object>();
				for (int i = 0; i < batch.Count; i++) {
					// Every request in the batch gets the one error of the combined call.
					Receive(batch[i], i < results.Count ? Json.Serialize(results[i]) : string.Empty, www.error);
				}
			}
			sending = false;
		}

		private void Receive(IElreviaGameRequest request, string text, string error) {
			// response keeps the raw text. Text that does not parse to a JSON object reaches the
			// handler as a null json, and a null error gives no NetworkError.
			request.response = text;
			Dictionary<string, object> json = Json.Deserialize(text) as Dictionary<string, object>;
			requestHandler.ReceiveRequest(request, json, error == null ? null : new NetworkError(error));
		}
		#endregion

		#region Player, config, store
		/// <summary>Takes the "player" of a server answer into the current player.</summary>
		private void ApplyPlayerData(Dictionary<string, object> json) {
			Player player = DataManager.Instance.GetCurrentPlayer();
			// Skipped when there is no current player, when the answer failed, or when it has no
			// player block. The answer must carry "success".
			if (player == null || !(bool)json["success"] || !json.ContainsKey("player")) {
				return;
			}
			Dictionary<string, object> data = (Dictionary<string, object>)json["player"];
			player.ParseServerData(data);
			// mapState is replaced only when the answer sends it; otherwise the existing map state
			// stays.
			if (data.ContainsKey("mapState")) {
				player.MapStateData = new ServerMapStateData((Dictionary<string, object>)data["mapState"]);
			}
			// Syncs the clock from the time in the player data, then saves and announces the
			// change.
			SyncTime(player.GetAccountData(AccountData.SERVER_TIME_MS));
			DataManager.Instance.SavePlayerData(false);
			EventDispatcher.TriggerEvent(new PlayerDataChangedEvent());
		}

		private static void SyncTime(object serverTimeMS) {
			if (serverTimeMS != null) {
				// Adds the gap between server seconds and predicted real seconds to the offset.
				// Example: 1,000,500 ms gives 1000 s, because integer division drops the 500 ms;
				// with a prediction of 990 s the offset grows by 10.
				TimeUtils.ServerOffsetSecs += Convert.ToInt64(serverTimeMS) / 1000 - TimeUtils.PredictedRealTimeSecs();
			}
		}

		public FetchPlayerDataRequest FetchPlayerData() {
			FetchPlayerDataRequest request = new FetchPlayerDataRequest((r, json) => {
				// An answer arriving before blockPlayerDataUntilSecs is dropped, so a fetch that
				// overlaps a local change cannot overwrite it.
				if (TimeUtils.PredictedRealTimeSecs() >= blockPlayerDataUntilSecs) {
					ApplyPlayerData(json);
				}
			}, null);
			Send(request);
			return request;
		}

		/// <summary>Answers of player-data are not taken before this time (secs), so they do not undo a change made here.</summary>
		public void BlockPlayerDataUntilTime(long timeSecs) {
			// One time is kept; a new call replaces it, even with an earlier time.
			blockPlayerDataUntilSecs = timeSecs;
		}

		public void FetchGameConfig() {
			// Asks with an empty key list. The config is saved and announced only when
			// ParseFromServer returns true.
			Send(new GameConfigRequest(new List<string>(), (r, json) => {
				ServerConfig serverConfig = DataManager.Instance.serverConfig;
				if (serverConfig.ParseFromServer(json)) {
					serverConfig.SaveToDisk();
					EventDispatcher.TriggerEvent(new GameConfigUpdateEvent(serverConfig));
				}
			}, null));
		}

		public void FetchStoreList() {
			Send(new StoreListRequest((r, json) => {
				if ((bool)json["success"]) {
					PurchaseManager.instance.OnStoreList(json);
				}
			}, null));
		}

		public void FetchLevelConfigByMapId(int mapId) {
			LevelConfigRequest request = new LevelConfigRequest((r, json) => {
				SlingoConfig config = DataManager.Instance.GetSlingoConfig();
				// Each level in the answer is parsed and stored under its levelId, replacing a
				// level with the same id. Loaded levels that are not in the answer stay.
				foreach (object level in (List<object>)json["levels"]) {
					LevelData levelData = new ConfigParser().ParseLevel((Dictionary<string, object>)level, config);
					config.Levels[levelData.levelId] = levelData;
				}
			}, null);
			request.mapNumber = mapId;
			request.mapId = mapId.ToString();
			Send(request);
		}

		public void ChangeStats(List<PlayerStatChange> stats) {
			Send(new ChangeStatsRequest(stats.Select(stat => (object)stat.ToDictionary()).ToList(), null, null));
		}

		/// <summary>Sets the player's currency to the totals given (an answer the server already counted).</summary>
		public void UpdatePlayerCurrency(Dictionary<string, object> currency, string source) {
			// The totals are wrapped under a "currency" key, the shape ParseCurrencyData reads.
			DataManager.Instance.GetCurrentPlayer().ParseCurrencyData(new Dictionary<string, object> { { "currency", currency } });
			DataManager.Instance.SavePlayerData(false);
			EventDispatcher.TriggerEvent(new PlayerDataChangedEvent());
		}

		/// <summary>Takes the currency from the player now and tells the server.</summary>
		public void ReduceCurrency(Dictionary<string, int> currencies, string source) {
			Player player = DataManager.Instance.GetCurrentPlayer();
			foreach (KeyValuePair<string, int> pair in currencies) {
				// Local totals drop before the server answers. A CurrencyType outside these four
				// cases changes nothing locally, yet the whole dictionary still goes in the debit
				// request.
				switch (EnumUtils.FindByName<CurrencyType>(pair.Key)) {
					// Amounts are negated: {COINS: 50} calls AddCoins(-50).
					case CurrencyType.COINS: player.AddCoins(-pair.Value); break;
					case CurrencyType.PREMIUM_GOLD: player.AddPremiumGold(-pair.Value); break;
					case CurrencyType.HEARTS: player.AddHearts(-pair.Value); break;
					case CurrencyType.RINGOS: player.AddRingos(-pair.Value); break;
				}
			}
			EventDispatcher.TriggerEvent(new PlayerStatsChangedEvent());	// the top bar shows what is left
			Send(new CurrencyDebitRequest(currencies, null, null));
		}

		public void BuyItems(PurchaseItem item) {
			// The purchase event goes to analytics only on success. OnPurchase runs either way,
			// and a request failure reports a failed non-premium purchase.
			Send(new NonPremiumPurchaseRequest(item, (r, json) => {
					if ((bool)json["success"]) {
						com.pellano.slingo.analytics.DrareVanManager.Instance.DispatchPurchaseEvent(item.GetUpsightEconomyEventCode(), false, null, item, null, null, null);
					}
					OnPurchase(json, PurchaseManager.NON_PREMIUM_STORES);
				},
				r => EventDispatcher.TriggerEvent(new PurchaseCompleteEvent(false, PurchaseManager.NON_PREMIUM_STORES))));
		}

		public void TrackPurchase(int amount, float cost, string transactionId, string purchaseToken, PurchaseItem item, bool restored) {
			Send(new TrackPurchaseRequest(item, amount, cost, transactionId, purchaseToken, restored, (r, json) => OnPurchase(json, PurchaseManager.PREMIUM_STORES),
				r => EventDispatcher.TriggerEvent(new PurchaseCompleteEvent(false, PurchaseManager.PREMIUM_STORES))));
		}

		private void OnPurchase(Dictionary<string, object> json, string storeType) {
			// The forceTrackPurchaseFail tweak reports failure even when the server succeeded, and
			// then no player data is applied.
			bool success = (bool)json["success"] && !Tweaks.GetBool("forceTrackPurchaseFail", false);
			if (success) {
				ApplyPlayerData(json);
			}
			EventDispatcher.TriggerEvent(new HideActivityIndicatorEvent());
			EventDispatcher.TriggerEvent(new PurchaseCompleteEvent(success, storeType));
		}

		public void LogRemote(string level, string category, string message, Dictionary<string, object> data = null) {
			// The same text is logged locally with a level prefix and passed to DevLogEvent. For
			// example, category "ui", message "x" and no data give "ui: x " with a trailing space.
			string text = string.Format("{0}: {1} {2}", category, message, data == null ? string.Empty : Json.Serialize(data));
			UnityEngine.Debug.Log("[" + level + "] " + text);
			com.pellano.slingo.analytics.DrareVanManager.Instance.DevLogEvent(level, text);
		}
		#endregion

		#region Levels and gates
		public void LevelStart(LevelToken levelToken, string levelId, string mapId, int coins, int hearts, int gold,
			List<PurchaseItem> itemsToPurchase, List<int> inventoryUsed, bool heartCostWaived) {
			LevelStartGameRequest request = new LevelStartGameRequest((r, json) => {
				if ((bool)json["success"]) {
					levelToken.Token = (string)json["levelToken"];
					ApplyPlayerData(json);
				}
			}, null);
			request.levelId = levelId;
			request.mapId = mapId;
			request.SharedLevelToken = levelToken;
			// The heart cost is 1, or 0 when waived.
			request.SetCostData(new Dictionary<string, int> { { CurrencyType.HEARTS.ToString(), heartCostWaived ? 0 : 1 } });
			request.SetPurchaseData(new List<PurchaseItem>(itemsToPurchase));
			request.SetInventoryUsed(inventoryUsed);
			// The token begins before the request is queued. The server's level token is written
			// into it only on a successful answer.
			levelToken.Begin();
			Send(request);
		}

		/// <summary>Reports the end of a level (score, stars, currency and inventory used); fires LevelResultEvent once answered.</summary>
		public void LevelEnd(LevelToken levelToken, LevelResult result, string mapId, Dictionary<string, int> currencyEarned,
			Dictionary<string, int> currencyUsed, Dictionary<string, object> inventoryUsed, DateTime startTime) {
			LevelEndGameRequest request = new LevelEndGameRequest((r, json) => {
				ApplyPlayerData(json);
				EventDispatcher.TriggerEvent(new LevelResultEvent(result));
			}, r => EventDispatcher.TriggerEvent(new LevelResultEvent(result)));
			request.levelId = result.Id;
			request.mapId = mapId;
			request.levelToken = levelToken.Token;
			request.sharedLevelToken = levelToken;
			request.SetScore(result.Points);
			request.SetStarCount(result.Ringos);
			request.SetCurrencyEarned(currencyEarned);
			request.SetCurrencyUsed(currencyUsed);
			request.SetInventoryUsed(inventoryUsed);
			request.SetStartTime(startTime);
			// The end time comes from TimeUtils' server-corrected clock; the start time is the
			// caller's value.
			request.SetEndTime(TimeUtils.PredictedRealDateTime());
			levelToken.End();
			Send(request);
		}

		public void AwardCoins(LevelToken levelToken, string levelId, string mapId, CoinAwardType awardType, int amount, string gameStateOrigin) {
			CoinAwardRequest request = new CoinAwardRequest(awardType, amount, levelToken.Token, (r, json) => ApplyPlayerData(json), null);
			request.levelId = levelId;
			request.mapId = mapId;
			Send(request);
		}

		public void LevelLeaderboard(string levelId, string mapId, Action<List<object>> callback) {
			// The callback gets null when the "leaderboard" value is not a list.
			LevelLeaderboardRequest request = new LevelLeaderboardRequest((r, json) => callback(json["leaderboard"] as List<object>), null);
			request.mapId = mapId;
			request.levelIds = new List<string> { levelId };
			// Friend ids come from the current player's Facebook data, so with no friends none are
			// sent.
			request.friendIds = DataManager.Instance.GetCurrentPlayer().facebookData.Friends.Select(friend => friend.id).ToList();
			Send(request);
		}

		/// <summary>Unlocks a gate the way the dialog chose (spinners or ringos are paid); fires GateUnlockedEvent.</summary>
		public void UnlockGateRequest(GateDialogData data) {
			GateUnlockRequest request = new GateUnlockRequest((r, json) => {
				if ((bool)json["success"]) {
					// The gate and the currency now; the rest of the player data waits for the next fetch, so the map's
					// PLAYER_DATA_CHANGED does not hide the gate's clouds before they reveal the level behind it.
					Player player = DataManager.Instance.GetCurrentPlayer();
					player.AddGateResult(new GateResult((Dictionary<string, object>)json["gate"]));
					player.ParseCurrencyData((Dictionary<string, object>)json["player"]);
					DataManager.Instance.SavePlayerData(false);
					EventDispatcher.TriggerEvent(new GateUnlockedEvent(data.gateId));
					EventDispatcher.TriggerEvent(new PlayerInventoryChangedEvent());
				}
			}, null);
			request.gateId = data.gateId;
			// The map is looked up by treating the gate id as a level id.
			request.mapId = DataManager.Instance.GetMapIdForLevel(data.gateId).ToString();
			request.unlockType = data.unlockType;
			// Only premium-currency and ringo gates get a cost entry here.
			if (data.unlockType == GateType.PREMIUM_CURRENCY) {
				request.currencyCost[CurrencyType.PREMIUM_GOLD.ToString()] = data.premiumRequirement;
			} else if (data.unlockType == GateType.RINGOS) {
				request.currencyCost[CurrencyType.RINGOS.ToString()] = data.progressRequirement;
			}
			Send(request);
		}

		private void OnConsumeInventoryExternal(IEvent evt) {
			// The event is cast without a check; each handler relies on being registered in Awake
			// for its one event type.
			Send(new ConsumeInventoryRequest(((ConsumeInventoryExternalEvent)evt).PowerupsConsumed, null, null));
		}

		private void OnAddTutorialInventoryExternal(IEvent evt) {
			Send(new AddTutorialInventoryRequest(((AddTutorialInventoryExternalEvent)evt).PowerupsConsumed, null, null));
		}
		#endregion

		#region Shares, ads, cheats
		/// <summary>Keeps a share (deep link, push, Swrve button) to claim on the map, or claims it now.</summary>
		public void ClaimShareId(string shareId, string senderId, string source, bool claimNow) {
			// Overwrites any share not yet claimed. With claimNow false, it waits for a later
			// SendClaimShareRequest.
			pendingShare = new string[] { shareId, senderId, source };
			if (claimNow) {
				SendClaimShareRequest();
			}
		}

		public void SendClaimShareRequest() {
			if (pendingShare == null) {
				return;
			}
			// source is copied to a local, so the callback still has it after pendingShare is
			// cleared below.
			string source = pendingShare[2];
			Send(new ClaimShareRequest(pendingShare[0], pendingShare[1], source, (r, json) => {
				if (!(bool)json["success"] || !json.ContainsKey("reward")) {
					return;
				}
				Dictionary<string, object> currency = (Dictionary<string, object>)((Dictionary<string, object>)json["player"])["currency"];
				// Only the first reward entry is shown. Its amount is converted to int and passed
				// to the dialog with the new currency totals.
				KeyValuePair<string, object> reward = ((Dictionary<string, object>)json["reward"]).First();
				GameObject dialog = PopupManager.Instance.RequestPushDialog(DialogType.CLAIM_REWARD);
				dialog.GetComponent<ClaimRewardDialogController>().ConfigureForCurrency(reward.Key, Convert.ToInt32(reward.Value), currency, source);
			}, null));
			// Cleared right after queueing, so a second call sends nothing until a new claim is
			// stored.
			pendingShare = null;
		}

		public void RecordAdView() {
			Send(new AdViewRequest(null, null));
		}

		public void ClaimAdReward(ClaimAdPlacementType placementType, string source) {
			Send(new ClaimAdRewardRequest(placementType, (r, json) => ApplyPlayerData(json), null, source));
		}

		public void SetPlayerCurrency(CurrencyType type, int value) {
			Send(new DevCheatsRequest(type, value, (r, json) => ApplyPlayerData(json), null));
		}

		public void DevCheats(Dictionary<string, object> cheats, Action<bool> callback) {
			// The callback gets the server's success flag, or false when the request fails. A null
			// callback is allowed.
			Send(new DevCheatsRequest(cheats, (r, json) => {
				if (callback != null) {
					callback((bool)json["success"]);
				}
			}, r => {
				if (callback != null) {
					callback(false);
				}
			}));
		}

		public void SetConsecutiveDays(ConsecutiveDaysRequestType type) {
			Dictionary<string, object> cheats = new Dictionary<string, object> { { "consecutiveDays", type.ToString() } };
			Send(new DevCheatsRequest(cheats, (r, json) => {
				ApplyPlayerData(json);
				Player player = DataManager.Instance.GetCurrentPlayer();
				// After the player data is applied, the consecutive-days stat is read back and set
				// on the player directly.
				player.SetConsecutiveDays(Convert.ToInt32(player.GetStat(PlayerStatCodes.CONSECUTIVE_DAYS)));
			}, null));
		}
		#endregion

		#region Challenge
		public ChallengeActiveRequest GetActiveChallenge(Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			// Both callbacks are passed through unchanged, and the request is returned to the
			// caller.
			ChallengeActiveRequest request = new ChallengeActiveRequest(success, fail);
			Send(request);
			return request;
		}

		public void GetChallengeLeaderboard(int challengeId, Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			Send(new ChallengeLeaderboardRequest(challengeId, success, fail));
		}

		public void GetChallengeResult(int challengeId, Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			Send(new ChallengeResultRequest(challengeId, success, fail));
		}

		public ChallengeStartRequest ChallengeStart(LevelToken levelToken, int challengeId, List<PurchaseItem> itemsToPurchase,
			Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			// Player data is applied before the caller's success runs, so the caller already sees
			// the new totals. success is called without a null check, so callers must pass one.
			ChallengeStartRequest request = new ChallengeStartRequest(levelToken, challengeId, (r, json) => {
				ApplyPlayerData(json);
				success(r, json);
			}, fail);
			request.SetPurchaseData(new List<PurchaseItem>(itemsToPurchase));
			Send(request);
			return request;
		}

		public ChallengeCoinsRequest ChallengeCoins(LevelToken levelToken, int challengeId, CoinAwardType awardType, int amount,
			Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			ChallengeCoinsRequest request = new ChallengeCoinsRequest(levelToken, challengeId, awardType, amount, success, fail);
			Send(request);
			return request;
		}

		public ChallengeEndRequest ChallengeEnd(LevelToken levelToken, Player player, int challengeId, ChallengeScoreResults results,
			Action<AbstractElreviaGameRequest, Dictionary<string, object>> success, Action<AbstractElreviaGameRequest> fail) {
			ChallengeEndRequest request = new ChallengeEndRequest(levelToken, player, challengeId, results, (r, json) => {
				ApplyPlayerData(json);
				success(r, json);
			}, fail);
			Send(request);
			return request;
		}

		public void ClaimChallengeReward(string challengeId) {
			Send(new ChallengeClaimRewardRequest(challengeId, (r, json) => ApplyPlayerData(json), null));
		}
		#endregion

		#region Facebook
		public FacebookManager GetFacebookManager() {
			return facebookManager;
		}

		public void CommenceFacebookLogin() {
			facebookManager.LoginToFacebook(FacebookAppId, FacebookManager.FacebookBasicPermissions, OnFacebookPlayerInfo,
				error => EventDispatcher.TriggerEvent(new FacebookLogInFailEvent()));
		}

		/// <summary>The permission dialogs (FACEBOOK_PERMISSIONS, INBOX_PERMISSIONS, the leaderboard's) ask Facebook again for what was not granted.</summary>
		private void OnRequestFacebookPermissions(IEvent evt) {
			// Asks only for the one permission named by the event, with the same player-info and
			// failure handling as a full login.
			facebookManager.LoginToFacebook(FacebookAppId, new string[] { ((RequestPermissionsEvent)evt).PermissionType }, OnFacebookPlayerInfo,
				error => EventDispatcher.TriggerEvent(new FacebookLogInFailEvent()));
		}

		public void CommenceFacebookLogout() {
			facebookManager.Logout();
			// The player gets an empty Facebook info, and listeners are told that messages and
			// friends changed, so screens show the logged-out state.
			DetailedFriendDataRetrieved = false;
			DataManager.Instance.GetCurrentPlayer().SetFacebookData(new FacebookPlayerInfo());
			EventDispatcher.TriggerEvent(new FacebookMessagesChangedEvent());
			EventDispatcher.TriggerEvent(new FriendDataRetrievedEvent(DataManager.Instance.GetCurrentPlayer().facebookData.Friends));
		}

		/// <summary>Facebook's player and friends: the session is started again to join the Facebook id, then the friends' progress is fetched.</summary>
		private void OnFacebookPlayerInfo(FacebookPlayerInfo info) {
			StartCoroutine(SetFacebookPlayerInfo(info));
		}

		/// <summary>A login on the title comes before the loading has read the player: its data waits for the player.</summary>
		private IEnumerator SetFacebookPlayerInfo(FacebookPlayerInfo info) {
			// Waits for DataManager to finish initializing, so the current player exists before
			// the Facebook data is set on it.
			yield return StartCoroutine(DataManager.Instance.WaitInitialized());
			DataManager.Instance.GetCurrentPlayer().SetFacebookData(info);
			FetchMessages();
			// This initiate goes through Send, so it waits its turn in the queue, and its answer
			// replaces the session token and player data.
			Send(CreateInitiateRequest());
			Send(new FriendDataRequest(info.Friends.Select(friend => friend.id).ToList(), (r, json) => {
				if (!(bool)json["success"]) {
					return;
				}
				foreach (Dictionary<string, object> friendData in (List<object>)json["friends"]) {
					// Ids that are not among the player's friends are skipped.
					FbUserInfo friend = GetFriendById((string)friendData["friendId"]);
					if (friend != null) {
						friend.curLevelId = (string)friendData["currentMapLevel"];
					}
				}
				// Set only after a successful answer. Both friend events fire with the same list
				// from the Facebook info.
				DetailedFriendDataRetrieved = true;
				EventDispatcher.TriggerEvent(new ServerFriendDataRetrievedEvent(info.Friends));
				EventDispatcher.TriggerEvent(new FriendDataRetrievedEvent(info.Friends));
			}, null));
		}

		public FbUserInfo GetFriendById(string id) {
			return DataManager.Instance.GetCurrentPlayer().facebookData.GetFriendById(id);
		}

		public FacebookManager.FBAsyncResult GetProfileImage(string facebookId, Action<string, Texture> onComplete) {
			return facebookManager.GetProfileImage(facebookId, onComplete);
		}

		public FacebookManager.FBAsyncResult GetProfileImage(FbUserInfo user, Action<string, Texture> onComplete) {
			return facebookManager.GetProfileImage(user, onComplete);
		}

		public void InviteFriend(string friendId) {
			// Sends a fixed invite text to exactly one friend.
			facebookManager.AppRequest("Come and play Slingo with me!", new string[] { friendId }, 1, null, "Slingo");
		}

		public void FetchMessages() {
			facebookManager.FetchMessages();
		}

		public void RemoveMessage(string messageId) {
			facebookManager.RemoveMessage(messageId, FetchMessages);
		}

		public void ClaimGiftAndRemoveMessage(InboxMessageData message) {
			Send(new GiftsRequest(message, (r, json) => ApplyPlayerData(json), null));
			// Removal does not wait for the gift answer. Once the message is removed, the inbox is
			// fetched again.
			RemoveMessage(message.messageId);
		}

		/// <summary>Sends the gift as a Facebook app request (friends null: the player picks them), then records it on the server.</summary>
		public void SendGiftRequest(Gift gift, List<string> friendIds) {
			Dictionary<string, object> data = new Dictionary<string, object> { { "giftid", gift.giftType }, { "qty", gift.qty }, { "gateid", gift.gateId } };
			// Gift type, quantity and gate travel as JSON data on the Facebook request. The server
			// record is sent only once Facebook returns the request id and recipients.
			facebookManager.AppRequest(gift.message, friendIds == null ? null : friendIds.ToArray(), gift.maxRecipients, Json.Serialize(data), gift.title,
				(requestId, recipients) => Send(new GiftsRequest(new FacebookAppRequest(gift), recipients,
					(r, json) => { DataManager.Instance.RecordGiftSent(gift.giftType, recipients); EventDispatcher.TriggerEvent(new FriendGiftCompleteEvent(recipients)); }, null)));
		}
		#endregion
	}
}
