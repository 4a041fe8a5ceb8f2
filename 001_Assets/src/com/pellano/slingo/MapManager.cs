/*
 * Runs the level map scene as a single live instance. Awake derives the map number from the scene
 * name, and Start triggers data refreshes, analytics, pending purchases and result dialogs, then
 * starts coroutines that poll the inbox and the gate auto-unlock timer. Each MapNode registers
 * itself through AddMapNode, which builds its prefab and stores it in mapNodesDict; once the
 * stored count reaches the map data's node count, MapNodesLoadedEvent is raised. Level results
 * arrive via Start or the LEVEL_RESULT event, open win, lose or challenge dialogs and are then
 * passed to every node. Gate logic uses the player's ringos, friend assists and auto-unlock timer
 * to choose an unlock dialog or request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.challenge;
using SimpleJSON;
using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.audio;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.data;
using com.adjust.sdk;
using MCMTweaks = TelmeVan.Development.MCM.Tweaks;

public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Seconds GateUnlockCheckInterval waits between checks.
	/// </summary>
	private const int GATE_UNLOCK_POLLING_INTERVAL = 10;

	/// <summary>
	/// Keyed by the node id each MapNode registers with; its count is compared against
	/// mapData.nodeCount to decide readiness.
	/// </summary>
	private readonly Dictionary<string, MapNode> mapNodesDict = new Dictionary<string, MapNode>();

	private readonly string MAP_NAME_PREFIX = "MapMode";
	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy only by that same object; later copies
	/// destroy themselves.
	/// </summary>
	public static MapManager instance = null;
	public GameObject LevelNodePrefab;
	public GameObject GateNodePrefab;
	
	public UIDraggableCamera DragCamera;
	
	public GameObject Chicken; // Chicken A/B Test
	
    public int MapId { get; set; }
	
	public delegate void MapNodesLoaded();
	/// <summary>
	/// Raised from AddMapNode on every add that leaves the stored count at or above the expected
	/// node count, not just the first.
	/// </summary>
	public event MapNodesLoaded MapNodesLoadedEvent;
	
	/// <summary>
	/// Empty means no node is selected; SelectMapNode uses it to deselect the previous node.
	/// </summary>
	private string selectedNode = string.Empty;
	private MapData mapData;
	private Player player;
	private bool hasRegisteredListeners;
	/// <summary>
	/// Loop condition for GateUnlockCheckInterval; cleared once the auto-unlock popup is shown and
	/// in OnDestroy.
	/// </summary>
	private bool gateUnlockCheckEnabled;
	private Coroutine inboxChecker;
	
	/// <summary>
	/// Static, so it keeps counting across map scene loads; incremented only by the Awake that
	/// becomes the instance.
	/// </summary>
	private static int launchCount = 0;
	
	/// <summary>
	/// Runs until stopped; OnDestroy stops it through the inboxChecker handle. The wait is reread
	/// each pass, so a changed tweak value applies on the next cycle (30 seconds by default).
	/// </summary>
	private IEnumerator CheckForInboxMessages()
	{
		while (true)
		{
			NetworkWrapper.Instance.FetchMessages();
			yield return new WaitForSeconds(MCMTweaks.GetFloat("inboxPollInterval", 30f));
		}
	}
	
	private void Update()
	{
		// Escape returns to the title screen only when no popup is open, the menu is off and the
		// title screen is not already current.
		if(Input.GetKeyDown(KeyCode.Escape) && PopupManager.Instance.PopupCount() == 0 && !DataManager.Instance.IsMenuOn && DataManager.Instance.CurrentScene != SceneMode.TitleScreenMode)
		{
			LoadingManager.SwitchToScene(SceneMode.TitleScreenMode);
		}
	}
	
	void Awake()
	{
		// Keeps the first instance; a later copy in a reloaded scene destroys its whole GameObject
		// before setting any state.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		
        launchCount++;
		MapId = GetCurrentMapNumber();
    }
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			// Only on resume (pauseStatus false); RefreshLevelData then decides from the stored
			// stamp whether a fetch is due.
			RefreshLevelData();
		}
	}

	/// <summary>
	/// Sends the Adjust retention event once per player: after the tweakable number of days since
	/// install has passed, the stat set to "1" stops any repeat.
	/// </summary>
	private void Track2DayRetentionViaDauUp() {
		DateTime installDate = DateTime.Parse(PlayerPrefs.GetString ("installDate"));

		// An MCM config is used in case we need to change this moment of measurement later.
		float retentionDays = MCMTweaks.GetFloat ("dauUp2DayRetention", 2f);
		// With the default of 2 days and an install at noon on day 0, any run after noon on day 2
		// qualifies.
		if (DateTime.Now > installDate.AddDays (retentionDays)) {
			//player not always set at this point
			if (DataManager.Instance != null) {
				player = DataManager.Instance.GetCurrentPlayer ();

				if (player != null) {
					string twoDayRetentionPassedStat = player.GetStat (PlayerStatCodes.TWO_DAY_RETENTION_PASSED);
					if (twoDayRetentionPassedStat != "1") {
						AdjustEvent retention2DayEvent = new AdjustEvent ("2jtvam");
						Adjust.trackEvent (retention2DayEvent);
						player.SetStat (PlayerStatCodes.TWO_DAY_RETENTION_PASSED, "1");
					}
				}
			}
		}
	}
	
	void Start()
	{
		Track2DayRetentionViaDauUp ();
		InitializeChickenABTest();
		
		// Analytics and the A/B check run first; the player is cached here for the gate loop,
		// daily powerup and challenge checks that follow.
		DataManager dm = DataManager.Instance;
		NetworkWrapper.Instance.FetchStoreList();
		dm.UpdateConsecutiveDays();
		player = dm.GetCurrentPlayer();
		
		DrareVanManager.Instance.LoadingFinishEvent(dm.CurrentScene.ToString());
		DrareVanManager.Instance.UiEvent("world_map");
		if (NetworkWrapper.Instance.IsFirstTimeInMap)
		{
			DrareVanManager.Instance.UiEvent("start");
			NetworkWrapper.Instance.IsFirstTimeInMap = false;
		}
		
		// mapData may already be loaded lazily by MapNodesReady or GetMin/MaxMapNode if nodes
		// registered before this Start.
		if(mapData == null) {
			mapData = dm.GetSlingoConfig().MapData[MapId];
		}
		RefreshLevelData();
		if (dm.lastResultNotification != null)
		{
			// Only a completed challenge goes to OnChallengeResult; every other notification type
			// takes the level result path.
			switch (dm.lastResultNotification.type)
			{
			default:
				this.OnNewLevelResult ();
				break;

			case ResultNotificationType.CHALLENGE_COMPLETED:
				this.OnChallengeResult (dm.lastResultNotification.challenge);
				break;
			}
		}
		//needed to make chicken dialog levelnum update correctly on map
		EventDispatcher.TriggerEvent (new PlayerStatsChangedEvent (CollectRewardType.None));
		PreloadResources();
		NetworkWrapper.Instance.SendClaimShareRequest();
		// Polls every GATE_UNLOCK_POLLING_INTERVAL seconds until a gate auto-unlock popup is shown
		// or the manager is destroyed.
		StartCoroutine(GateUnlockCheckInterval());

		ShowDailyPowerupDialogIfAble();
		
		PurchaseManager.instance.ProcessPendingPurchases();
		
		if (player.facebookData.Friends.Count > 0) // MAP-823, MAP-842, cache the friend data to pass to the dialogs
		{
			EventDispatcher.TriggerEvent(new FriendDataRetrievedEvent(player.facebookData.Friends));
			EventDispatcher.TriggerEvent (new FacebookFriendDataRetrievedEvent (player.facebookData.Friends));
		}

		// The handle is kept so OnDestroy can stop this endless loop.
		inboxChecker = StartCoroutine(CheckForInboxMessages());
		
		// The completion dialog check runs in the callback, after the challenge data has been
		// refreshed.
		dm.ChallengeManager.UpdateChallenge(
			()=>
			{
				ShowChallengeCompletionDialogIfNeeded();
			}
		);
		
	}

	public void ShowChallengeCompletionDialogIfNeeded()
	{
		DataManager dm = DataManager.Instance;
		// A negative id means no challenge was played, so nothing is queried.
		int challengeId = dm.ChallengeManager.GetLastChallengeIdPlayed(player);
		if(challengeId > -1)
		{
			bool shouldQueryForResults = true;
			Challenge lastQueriedChall = dm.ChallengeManager.GetLastQueriedChallenge();
			// Skips the server query when the same challenge was queried before and the current
			// time in ms is still before its tally end; e.g. now 1,000,000 ms with a tally end of
			// 1,200,000 ms means no query.
			if (lastQueriedChall != null 
				&& lastQueriedChall.Id == challengeId
				&& TimeUtils.PredictedRealTimeSecs() * 1000 < lastQueriedChall.EndOfTallyResultsMS)
			{
				shouldQueryForResults = false;
			}
			
			if(shouldQueryForResults)
			{
				dm.ChallengeManager.GetChallengeResult(
					challengeId, 
					OnGetChallengeByIdSuccess,
					OnGetChallengeByIdFailure);
			}
		}
	}
	
	private void OnGetChallengeByIdSuccess(Challenge challenge)
	{
		DataManager dm = DataManager.Instance;
		if(challenge == null) { return; }
		if(challenge.Leaderboard != null
			&& challenge.Leaderboard.Count >= 1)
		{
			// Leaderboard entry 0 is taken as the winner; its numeric PlayerId is compared as a
			// string against the player's UserId.
			if(challenge.Leaderboard[0].PlayerId.ToString() == player.UserId)
			{
				//player won chall
				GameObject charWin = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_WIN);
				CharWinDialogController winController = charWin.GetComponent<CharWinDialogController>();
				winController.SetChallenge(challenge);
			}
			else
			{
				//player lost chall
				GameObject charlose = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_LOSE);
				CharLoseDialogController loseController = charlose.GetComponent<CharLoseDialogController>();
				loseController.SetChallenge(challenge);
			}
		}
	}
	
	private void OnGetChallengeByIdFailure()
	{
		
	}
	
	/// <summary>
	/// Refetches the map's level config only when the per-map stamp is older than the server
	/// interval, which defaults to 21,600,000 ms (6 hours). For example, a refresh 5 hours ago
	/// gives 18,000,000 ms, below the interval, so nothing is fetched. The stamp is written before
	/// the request, so further calls within the interval skip the fetch whatever the request's
	/// outcome.
	/// </summary>
	private void RefreshLevelData()
	{
		DataManager dm = DataManager.Instance;
		
		Player player = dm.GetCurrentPlayer();
		ServerConfig serverConfig = dm.serverConfig;
		if(player != null) {
			long lastRefresh = player.GetMapLevelsUpdateStat(MapId);
			long msSinceLastRefresh = TimeUtils.PredictedRealTimeSecs() * 1000 - lastRefresh;
			long refreshInterval = serverConfig.GetValue<long>(ServerConfigEnum.LEVEL_DATA_REFRESH_INTERVAL.ToString(), 21600000L);
			
			if(msSinceLastRefresh >= refreshInterval) {
				player.SetMapLevelsUpdatedStat(MapId);
				NetworkWrapper.Instance.FetchLevelConfigByMapId(MapId);
			}
		}
	}
	
	private void InitializeChickenABTest()
	{
		// Hidden first so the chicken stays hidden when there is no Swrve instance or the
		// attribute is false.
		if(Chicken != null)
		{
			Chicken.SetActive(false);
		}
		Swrve.ResourceManager.SwrveResourceManager resourceManager;
		if(SwrveComponent.Instance != null)
		{
			resourceManager = SwrveComponent.Instance.SDK.ResourceManager;
		}
		else
		{
			return;
		}
		
		//chicken ab test
		bool showChicken = resourceManager.GetResourceAttribute("map_chicken", "show_chicken", false);
		// The A/B result is reported before it is applied, so both groups are logged.
		DrareVanManager.Instance.CustomEvent("map_chicken", "ui", "map_chicken", showChicken.ToString());

		if(showChicken && Chicken != null)
		{
			Chicken.SetActive(true);
		}
	}

	void OnEnable()
	{
		RegisterListeners();		
	}

	void OnDisable()
	{
		UnregisterListeners();		
	}

	void OnDestroy()
	{
		// Stops the inbox coroutine explicitly; the gate loop ends through its flag instead.
		if(inboxChecker != null)
		{
			StopCoroutine(inboxChecker);
		}
		UnregisterListeners();
		// Cleared so the same result does not reopen its dialogs on the next map load.
		DataManager.Instance.lastResultNotification = null;
		mapNodesDict.Clear();
		// A duplicate destroyed in Awake also runs OnDestroy; this check keeps it from clearing
		// the live instance.
		if(this == instance)
		{
			instance = null;
		}
		gateUnlockCheckEnabled = false;
	}

	private void PreloadResources()
	{
		PopupManager.Instance.PreloadDialog(DialogType.SIGNIN);
		PopupManager.Instance.PreloadDialog(PopupManager.inputBlockerPath);
	}

	/// <summary>
	/// The flag makes repeated OnEnable/OnDisable calls add or remove each listener at most once.
	/// </summary>
	private void RegisterListeners()
	{
		if(!hasRegisteredListeners)
		{
			EventDispatcher.AddListener(SlingoEventType.LEVEL_RESULT, OnNewLevelResult);
			EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLoggedIn);
			hasRegisteredListeners = true;
		}
	}

	private void UnregisterListeners()
	{
		if(hasRegisteredListeners)
		{
			EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLoggedIn);
			EventDispatcher.RemoveListener(SlingoEventType.LEVEL_RESULT, OnNewLevelResult);
			hasRegisteredListeners = false;
		}
	}

	/// <summary>
	/// Refreshes challenge data once, 5 seconds after a Facebook login. System.Timers.Timer raises
	/// Elapsed on a worker thread, so the update is queued to the main thread rather than calling
	/// Unity-side code directly. AutoReset false makes it fire once.
	/// </summary>
	private void OnFacebookLoggedIn(IEvent e)
	{
		System.Timers.Timer aTimer = new System.Timers.Timer();
		aTimer.Interval = 5000;
		aTimer.Elapsed += delegate(object sender, System.Timers.ElapsedEventArgs evt) {
			MainThreadQueue.Instance.QueueAction(()=>
			{
				DataManager.Instance.ChallengeManager.UpdateChallenge();
			});
			aTimer.Stop();
		};
		 
		aTimer.AutoReset = false;
		aTimer.Start();
	}
	
	private void OnNewLevelResult(IEvent e)
	{
		OnNewLevelResult();
	}
	
	/// <summary>
	/// Happy hour dialogs are checked first; a pending result then opens a win or lose dialog,
	/// whatever its type, and every registered node gets the result hook.
	/// </summary>
	private void OnNewLevelResult()
	{
		PopupManager.Instance.CheckForDelayedHappyHourDialogs();
		
		var resultNotification = DataManager.Instance.lastResultNotification;
		
		if(resultNotification != null)
		{
			switch(resultNotification.type)
			{
			case ResultNotificationType.NEW_LEVEL:
				OpenWinLoseDialog(resultNotification);
				break;
			default: 
				OpenWinLoseDialog(resultNotification);
				break;
			}
		}
		
		foreach(KeyValuePair<string, MapNode> kvp in mapNodesDict)
		{
			MapNode mapNode = kvp.Value;
			mapNode.OnNewLevelResult();
		}
	}
	
	/// <summary>
	/// Nothing opens without a leaderboard entry and a current player; the leader gets the lead
	/// dialog and everyone else the follow dialog.
	/// </summary>
	private void OnChallengeResult(Challenge challenge)
	{
		Player currentPlayer = DataManager.Instance.GetCurrentPlayer();
		if(challenge == null) { return; }
		
		if(challenge.Leaderboard != null
			&& challenge.Leaderboard.Count > 0
			&& currentPlayer != null)
		{
			if(challenge.Leaderboard[0].PlayerId.ToString() == currentPlayer.UserId)
			{
				OpenCharLeadDialog(challenge);
			}
			else
			{
				OpenCharFollowDialog(challenge);
			}
		}
	}
	
	private void OpenCharLeadDialog(Challenge challenge)
	{
		GameObject prefab = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_LEAD);
		CharLeadDialogController charLead = prefab.GetComponent<CharLeadDialogController>();
		charLead.SetChallenge(challenge);
	}
	
	private void OpenCharFollowDialog(Challenge challenge)
	{
		GameObject prefab = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_FOLLOW);
		CharFollowDialogController charFollow = prefab.GetComponent<CharFollowDialogController>();
		charFollow.SetChallenge(challenge);
	}

	private void OpenWinLoseDialog(LevelResultNotification resultNotification)
	{
		// Any positive ringo count counts as a win; zero or fewer opens the lose dialog, both
		// keyed by the result's id.
		if(resultNotification.result.Ringos > 0)
		{
			PopupManager.Instance.RequestPushDialog(DialogType.WIN, resultNotification.result.Id);
		}
		else
		{
			PopupManager.Instance.RequestPushDialog(DialogType.LOSE, resultNotification.result.Id);
		}
	}

	public MapNode GetNearestNodeForLevel(string level)
	{
		return GetNearestNodeForLevel(level, mapNodesDict, mapData);
	}
	
	/// <summary>
	/// Maps a level or gate id to a registered node, falling back to the map's first or last level
	/// when the id is outside this map's range. A null level means "L" plus minLevel. An unparsable
	/// id leaves the number at 0, which then goes through the same clamping. For example, with
	/// minLevel 21 and maxLevel 40, a level id numbered 45 becomes "L40" and one numbered 3 becomes
	/// "L21". A gate below minGate goes to the first level and one above maxGate to the last. An
	/// in-range id that is not registered yields null.
	/// </summary>
	public MapNode GetNearestNodeForLevel(string level, Dictionary<string, MapNode> mapNodeDict, MapData data)
	{
		string id = level != null ? level : "L" + data.minLevel;
        if(mapNodeDict.ContainsKey(id)) {
    		return mapNodeDict [id];
        } else {
    		int nodeId = 0;
    		try {
    			nodeId = StringUtils.NodeIdToInt (id);
    		} catch (Exception) {
    		}

            if(id.Contains("G")) {
                if(nodeId < data.minGate) {
                    id = "L" + data.minLevel;
                } else if(nodeId > data.maxGate) {
                    id = "L" + data.maxLevel;
                }
            } else {
                if(nodeId > data.maxLevel) {
                    id = "L" + data.maxLevel;
                } else if(nodeId < data.minLevel) {
                    id = "L" + data.minLevel;
                }
            }
            return mapNodeDict.ContainsKey(id) ? mapNodeDict [id] : null;
        }
	}
	
	public int GetMaxMapNode()
	{
		if(mapData == null) {
			mapData = DataManager.Instance.GetSlingoConfig().MapData[MapId];
		}
		return mapData.maxLevel;
	}
	
	public int GetMinMapNode()
	{
		if(mapData == null) {
			mapData = DataManager.Instance.GetSlingoConfig().MapData[MapId];
		}
		return mapData.minLevel;
	}
	
	/// <summary>
	/// Order matters: the prefab is built first so the node's button exists, then the drag
	/// component is added so dragging a node pans the map camera, and only then is the node stored
	/// and readiness checked. Dictionary.Add throws on a repeated id, which MapNode.Start avoids by
	/// renaming.
	/// </summary>
	public void AddMapNode(string id, MapNode node)
	{
		int nodeId = StringUtils.NodeIdToInt (node.nodeId);
		
		if(node is LevelNode) {
			CreateLevelNode(node as LevelNode);
		} else if(node is GateNode) {
			CreateGateNode(node as GateNode);
		}
		
		UIButton button = node.GetNodeButton();
		button.gameObject.AddComponent<UIEventListener>();
		UIDragCamera drag = button.gameObject.AddComponent<UIDragCamera>();
		drag.draggableCamera = DragCamera;
		
		mapNodesDict.Add(id, node);
		if(MapNodesReady())
			MapNodesLoadedEvent();
	}
	
	private void CreateLevelNode(LevelNode node)
	{
		// Parented with zero local position and unit scale so the prefab sits exactly on the node
		// whatever its world transform.
		GameObject levelNode = Instantiate(LevelNodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		Transform levelNodeTransform = levelNode.transform;
		levelNodeTransform.parent = node.transform;
		levelNodeTransform.localPosition = Vector3.zero;
		levelNodeTransform.localScale = Vector3.one;
		node.Initialize(levelNode);
	}
	
	private void CreateGateNode(GateNode node)
	{
		// Like CreateLevelNode, but it also resets local rotation so the gate art follows the
		// node's orientation.
		GameObject gateNode = Instantiate(GateNodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		Transform gateNodeTransform = gateNode.transform;
		gateNodeTransform.parent = node.transform;
		gateNodeTransform.localPosition = Vector3.zero;
		gateNodeTransform.localRotation = Quaternion.identity;
		gateNodeTransform.localScale = Vector3.one;
		node.Initialize(gateNode);
	}

	public bool ContainsMapNode(string id)
	{
		return mapNodesDict != null ? mapNodesDict.ContainsKey(id) : false;
	}
	
	/// <summary>
	/// Calls to this method are removed at compile time unless DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void DebugLogMapNodes()
	{
		MapData data = mapData;
		if(data == null) {
			data = DataManager.Instance.GetSlingoConfig().MapData[MapId];
		}
		if(mapNodesDict != null) {
			NetworkWrapper.Instance.LogRemote("DEBUG", "debug", string.Format("mapNodeLoaded count: {0} mapDataCount: {1}", mapNodesDict.Count, data.nodeCount) );
		}
	}
	
	/// <summary>
	/// Loads mapData lazily because nodes can register before Start. Ready means at least nodeCount
	/// nodes are stored; renamed duplicates also count.
	/// </summary>
	public bool MapNodesReady()
	{
		if(mapData == null) {
			mapData = DataManager.Instance.GetSlingoConfig().MapData[MapId];
		}
				
		return mapNodesDict.Count >= mapData.nodeCount;
	}
 
	public void SelectMapNode(string nodeId, bool openSignIn = false)
	{
		// A different, still registered previous selection is deselected first; reselecting the
		// same node skips that and just selects it again.
		if(selectedNode != string.Empty && selectedNode != nodeId && ContainsMapNode(selectedNode)) {
			LevelNode n = mapNodesDict[selectedNode] as LevelNode;
			n.DeselectNode();
			selectedNode = string.Empty;
		}
		
		if(ContainsMapNode(nodeId))
		{
			LevelNode n = mapNodesDict[nodeId] as LevelNode;
			selectedNode = nodeId;
			n.SelectNode(openSignIn);
		}
	}

	///<summary>
	/// This function pulls the map number from the last character of the scene name
	/// assuming that the scene names are in the format "(prefix)#"
	///</summary>
	public int GetCurrentMapNumber()
	{
		// The bare prefix counts as map 1, so "MapMode" gives 1 and "MapMode3" gives 3. Only one
		// character is read, so "MapMode12" gives 2. A non-map scene or a non-digit ending returns
		// -1.
		int mapNum = -1;
		
		string sceneName = Application.loadedLevelName;
		if(sceneName.Contains(MAP_NAME_PREFIX))
		{
			if(sceneName == MAP_NAME_PREFIX) {
				mapNum = 1;
			} else {
				string lastChar = sceneName.Substring(sceneName.Length-1);
				try {
					mapNum = int.Parse(lastChar);
				} catch (Exception)
				{
					Debug.LogWarning("Could not parse last character of map name to integer.");
				}
			}
		}
		else
		{
			Debug.LogWarning("Scene does not appear to be a map scene.  To meet this criteria, it must contain \""+MAP_NAME_PREFIX+"\" in the name.");
		}
		
		return mapNum;
	}
	
	/// <summary>
	/// Shows the auto-unlock popup for the player's last unlocked node once its timer reads exactly
	/// 0. The node must be exactly a GateNode (not a subclass), must have a level after it and must
	/// not be the tutorial gate "G1". With no player the value stays -1 and never matches. After
	/// the popup is shown the loop ends, so it appears at most once per map session.
	/// </summary>
	IEnumerator GateUnlockCheckInterval()
	{
		gateUnlockCheckEnabled = true;
		while(gateUnlockCheckEnabled)
		{
			long timeToUnlock = -1;
			if(player != null)
			{
				timeToUnlock = player.GetMsRemainingBeforeAutoUnlock();
			} 
			
			if(timeToUnlock == 0)
			{
				// automagically unlock gate, trigger popup rather than sending request manually so that the UI is updated
				bool canBeUnlocked = false;
				
				DataManager dm = DataManager.Instance;
				string mapNodeId = dm.GetLevelIdByIndex(dm.GetLastUnlockedLevelIndex());
				if(mapNodesDict != null && mapNodesDict.ContainsKey(mapNodeId))
				{
					MapNode node = mapNodesDict[mapNodeId];
					if(node.GetType().Equals(typeof(GateNode)))
					{
						GateNode gate = (GateNode)node;
						var tutorialGateId = "G1";

						if(CanGateBeOpened(gate.nodeId) && gate.nodeId != tutorialGateId)
						{
							// we can now open the gate/unlock the auto unlock popup
							canBeUnlocked = true;
						}
					} 
				}
				
				if(canBeUnlocked)
				{
					GameObject popup = PopupManager.Instance.RequestPush(GateUnlockAutoDialogController.prefabPath, true);
					
					GateUnlockAutoDialogController gatePopup = popup.GetComponent<GateUnlockAutoDialogController>();
					GateDialogData gateDialogData = new GateDialogData();
	            	gateDialogData.gateId = dm.GetLevelIdByIndex(dm.GetLastUnlockedLevelIndex());
	            	gateDialogData.unlockType = GateType.AUTO;
					gatePopup.Configure(gateDialogData);
					
					gateUnlockCheckEnabled = false;
				}
			}
			yield return new WaitForSeconds(GATE_UNLOCK_POLLING_INTERVAL);
		}
	}
	
	public void ShowDailyPowerupDialogIfAble()
	{
		// When a Swrve message is on screen, the dialog is deferred to its dismissal; the handler
		// unsubscribes itself so it runs once.
		if(SwrveComponent.Instance != null && SwrveComponent.Instance.SDK.IsMessageDispaying())
		{
			com.pellano.elrevia.analytics.SwrveMessageListener.SwrveMessageDismissedEvent += OnSwrveMessageDismissed;
		}
		else if(player != null)
		{
			ShowDailyPowerupDialog(player.GetConsecutiveDays());
		}
	}
	
	private void OnSwrveMessageDismissed()
	{
		com.pellano.elrevia.analytics.SwrveMessageListener.SwrveMessageDismissedEvent -= OnSwrveMessageDismissed;
		if(player != null)
		{
			ShowDailyPowerupDialog(player.GetConsecutiveDays());
		}
	}

	/// <summary>
	/// Waits for a fresh player data fetch before checking the daily reward flags; a null request
	/// aborts. The shown timestamp is stored and saved before the popup opens, and the day is
	/// capped at 5, so day 8 is shown as day 5.
	/// </summary>
	IEnumerator StartShowDailyPowerUpDialog(int day)
	{
		FetchPlayerDataRequest playerDataFetchReq = NetworkWrapper.Instance.FetchPlayerData();
		if(playerDataFetchReq == null) {
			yield break;
		}
		while(!playerDataFetchReq.IsDone)
		{
			yield return null;
		}
		
		if(player.AreDailyFireworksUnclaimed() && player.HasSeenDailyPowerupDialog())
		{
			string timestamp = (TimeUtils.PredictedRealTimeSecs() * 1000).ToString();
			player.SetStat(PlayerStatCodes.DAILY_REWARD_SHOWN_TIMESTAMP, timestamp);
			DataManager.Instance.SavePlayerData(false);
			
			DrareVanManager.Instance.DispatchFireworksEvent();
			
			GameObject popup = PopupManager.Instance.RequestPush(DailyPowerupController.prefabPath, true);
			DailyPowerupController dailyPowerup = popup.GetComponent<DailyPowerupController>();
			
			if(day > 5)
			{
				day = 5;
			}
			dailyPowerup.Configure(day);
		}
	}
	
	private void ShowDailyPowerupDialog(int day)
	{
		// Requires a finished tutorial and a connection, because the coroutine needs a server
		// fetch.
		if(TutorialManager.Instance.TutorialComplete && NetworkWrapper.Instance.IsOnline)
		{
			StartCoroutine(StartShowDailyPowerUpDialog(day));
		}
	}
	
	/// <summary>
	/// Debug trigger bound through MCM tweaks; calls are compiled out unless ENABLE_MCM is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_MCM")]
	[MCMTweaks.BindTrigger(Description = "Updates challenge data from the server")]
	public static void UpdateChallenge(string v)
	{
		DataManager.Instance.ChallengeManager.UpdateChallenge();
	}
	
	[MCMTweaks.BindTrigger(Description = "Updates challenge leaderboard from the server")]
	[System.Diagnostics.Conditional("ENABLE_MCM")]
	public static void UpdateChallengeLeaderboards(string v)
	{
		DataManager.Instance.ChallengeManager.UpdateLeaderboards();
	}
	
	public void DetermineIfGateUnlockDialogShouldShow(string gateNodeId)
	{
		int lastUnlockedLevelIndex = DataManager.Instance.GetLastUnlockedLevelIndex();
		int gateIndex = DataManager.Instance.GetLevelIndexById(gateNodeId);
		
		// Only the gate at the last unlocked level index gets an unlock dialog; other gates do
		// nothing here.
		if(gateIndex == lastUnlockedLevelIndex)
		{
			ShowContextSpecificGateUnlockDialog(gateNodeId);
		}
	}

	/// <summary>
	/// The branches are checked in order and the first match wins. The tutorial gate "G1" gets the
	/// ask-friends dialog. An affordable ringo unlock sends the request directly with no dialog.
	/// Three or more assists open the friend help dialog, and a timer at 0 opens the auto dialog.
	/// Otherwise ringo unlocking decides whether the ringo-enabled dialog or the plain ask-friends
	/// dialog opens. A gate with no following level gets the coming-soon dialog instead.
	/// </summary>
	private void ShowContextSpecificGateUnlockDialog(string gateNodeId)
	{
		DataManager dm = DataManager.Instance;
		SlingoConfig slingoConfig = dm.GetSlingoConfig();
		Player player = dm.GetCurrentPlayer();
		
		GateData gateData = slingoConfig.Gates[gateNodeId];
		int playerScoreForGateUnlock = player.GetGateRingoUnlockCost(gateNodeId);
		
        	if(CanGateBeOpened(gateNodeId))
		{
			if(ObjectUtils.IsNull(gateData, "this.gateData") || ObjectUtils.IsNull(gateData.gateId, "this.gateData.gateId"))
			{
	            return;
			}
			
			List<string> assistingFriends = player.GetFriendAssists();
			long msBeforeAutoUnlock = player.GetMsRemainingBeforeAutoUnlock();
			
			// A negative value leads to seeding the gate-reached timestamp: first from the
			// previous level's last play time if positive, else via the no-argument overload. The
			// remaining time is then read again.
			if(msBeforeAutoUnlock < 0)
			{
				bool r = false;
				int currentNode = dm.GetLevelIndexById(gateNodeId);
				if(currentNode > 0)
				{
					// The pre-decrement makes this the node just before the gate, e.g. index 9 for
					// a gate at index 10.
					string previousNodeId = dm.GetLevelIdByIndex(--currentNode);
					ServerLevelData previousNode = player.GetLevelDataViaId(previousNodeId);
					if(previousNode != null)
					{
						double timeStamp = previousNode.lastPlayed;
						if(timeStamp > 0)
						{
							player.SetGateReachedTimestampIfEmpty((double)timeStamp); // the last time the player played a level before this gate
							r = true;
						}
					}	
				}
				
				if(!r) // if you didn't explicitly set it, the gate can be set here
				{
					player.SetGateReachedTimestampIfEmpty();
				}

				
				msBeforeAutoUnlock = player.GetMsRemainingBeforeAutoUnlock();
			}
			

			if (gateNodeId == "G1")
			{
				GameObject askFriends = PopupManager.Instance.RequestPush(GateAskFriendsDialogController.prefabPath, true);
				GateAskFriendsDialogController askFriendsController = askFriends.GetComponent<GateAskFriendsDialogController>();
				GateDialogData gateDialogData = new GateDialogData();
				gateDialogData.gateId = gateNodeId;
				gateDialogData.progress = player.Ringos;
				gateDialogData.progressRequirement = playerScoreForGateUnlock;
				gateDialogData.premiumRequirement = 0;
				gateDialogData.assistingFriends = assistingFriends;
				gateDialogData.unlockType = GateType.TUTORIAL;
				// A fixed remaining time is passed for the tutorial gate rather than the player's
				// timer.
				gateDialogData.msBeforeAutoUnlock = 1000000L;
				askFriendsController.Configure(gateDialogData);

				return;
			}
			else if (IsRingoGateUnlockingEnabled(gateNodeId) && CanPlayerAffordRingoUnlock(gateNodeId))
			{
				GateDialogData gateDialogData = new GateDialogData();
	            gateDialogData.gateId = gateNodeId;
	            gateDialogData.unlockType = GateType.RINGOS;
				gateDialogData.progressRequirement = playerScoreForGateUnlock;
				
				NetworkWrapper.Instance.UnlockGateRequest(gateDialogData);
			}
			else if(assistingFriends.Count >= 3)
			{
				GameObject prefab = PopupManager.Instance.RequestPush(FriendGateHelpDialogController.prefabPath, true);
				FriendGateHelpDialogController helpWithGate = prefab.GetComponent<FriendGateHelpDialogController>();
				GateDialogData gateDialogData = new GateDialogData();
				gateDialogData.gateId = gateNodeId;
				gateDialogData.assistingFriends = assistingFriends;
				gateDialogData.unlockType = GateType.FRIENDS;
				helpWithGate.Configure(gateDialogData);
			}
			else if(msBeforeAutoUnlock == 0)
			{
				GameObject popup = PopupManager.Instance.RequestPush(GateUnlockAutoDialogController.prefabPath, true);
				GateUnlockAutoDialogController gatePopup = popup.GetComponent<GateUnlockAutoDialogController>();
				GateDialogData gateDialogData = new GateDialogData();
				gateDialogData.gateId = gateNodeId;
            	gateDialogData.unlockType = GateType.AUTO;
				gatePopup.Configure(gateDialogData);
			}
			else if(IsRingoGateUnlockingEnabled(gateNodeId))
			{
				GameObject prefab = PopupManager.Instance.RequestPushDialog(DialogType.GATE_UNLOCK_WITH_RINGO);
				GateAskFriendsDialogController dialogController = prefab.GetComponent<GateAskFriendsDialogController>();
				GateDialogData gateDialogData = new GateDialogData();
				gateDialogData.gateId = gateNodeId;
				gateDialogData.progress = player.Ringos;
				gateDialogData.progressRequirement = playerScoreForGateUnlock;
				gateDialogData.premiumRequirement = gateData.premiumCost;
				gateDialogData.assistingFriends = assistingFriends;
				gateDialogData.unlockType = GateType.PREMIUM_CURRENCY;
				gateDialogData.msBeforeAutoUnlock = msBeforeAutoUnlock;
				gateDialogData.ShowRingoUnlock = true;
				dialogController.Configure(gateDialogData);
			}
			else
			{
				GameObject gatePopup = PopupManager.Instance.RequestPush(GateAskFriendsDialogController.prefabPath, true);
				GateAskFriendsDialogController askFriendsController = gatePopup.GetComponent<GateAskFriendsDialogController>();
				GateDialogData gateDialogData = new GateDialogData();
				gateDialogData.gateId = gateNodeId;
				gateDialogData.progress = player.Ringos;
				gateDialogData.progressRequirement = playerScoreForGateUnlock;
				gateDialogData.premiumRequirement = gateData.premiumCost;
				gateDialogData.assistingFriends = assistingFriends;
				gateDialogData.unlockType = GateType.PREMIUM_CURRENCY;
				gateDialogData.msBeforeAutoUnlock = msBeforeAutoUnlock;
				gateDialogData.ShowRingoUnlock = false;
				askFriendsController.Configure(gateDialogData);
			}
		}
		else
		{
			PopupManager.Instance.RequestPushDialog(DialogType.COMING_SOON);
		}
	}
	
	public bool CanGateBeOpened(string gateNodeId)
	{
		// if there isn't something to the right of the gate, we don't want it to be openable
		bool canOpen = false;
		// Openable only when GetLevelIdByIndex gives a non-empty id for the next index; the gate
		// at the last index therefore cannot be opened.
		int gateIndex = DataManager.Instance.GetLevelIndexById(gateNodeId);
		int nextIndex = gateIndex + 1;
		string nextLevel = DataManager.Instance.GetLevelIdByIndex(nextIndex);
		if(!nextLevel.Equals(String.Empty))
		{
			canOpen = true;
		}
		return canOpen;
	}
	
	public bool IsRingoGateUnlockingEnabled(string gateNodeId)
	{
		bool enabled = true;
		// "G1" and gates without a following level never allow ringo unlocking.
		if(gateNodeId == "G1" || !CanGateBeOpened(gateNodeId)) // if its not the last unlocked gate, do not enable ringo unlocking
		{
			enabled = false;
		}
		return enabled;
	}
	
	public bool CanPlayerAffordRingoUnlock(string gateNodeId)
	{
		bool canAfford = false;
		Player currPlayer = DataManager.Instance.GetCurrentPlayer();
		int playerScoreForGateUnlock = currPlayer.GetGateRingoUnlockCost(gateNodeId);
		// Equal counts are enough: 100 ringos against a cost of 100 is affordable, 99 is not.
		canAfford = currPlayer.Ringos >= playerScoreForGateUnlock;
		
		return canAfford;
	}
}
