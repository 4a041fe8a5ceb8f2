using System.Collections;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using UnityEngine;

/// <summary>
/// The player's token on the map. On start it is placed on the current level's node. After a won
/// popup or a cloud reveal it moves along PlayerTokenSpline with input blocked.
/// </summary>
public class PlayerTokenController : MonoBehaviour {
	public UITexture fbImage;

	public float moveSpeed = 0.5f;
	
	private MapNode currentMapNode;
	private MapNode prevNode;

	private PlayerTokenSpline spline;

	private bool isListenerRegistered = false;
	
	private GameObject inputBlocker;
	private Object prefab = null;
	
	public void CreateInputBlocker() {
		prefab = Resources.Load("Prefabs/InputBlocker");
		inputBlocker = Object.Instantiate(prefab) as GameObject;
		// Alpha 0 makes the blocker invisible; it only swallows taps while the token moves.
		inputBlocker.GetComponentInChildren<UISprite>().alpha = 0;
		inputBlocker.SetActive(false);
	}
	
	public void EnableInputBlocker() {
		if(inputBlocker != null)  {
			inputBlocker.SetActive(true);
		}
		
		PopupManager popManager = PopupManager.Instance;
		
		if(popManager != null) {
			PopupManager.Instance.RequestPush(prefab, inputBlocker, false);
		}
	}
	
	public void DisableInputBlocker() {
		PopupManager popManager = PopupManager.Instance;
		
		if(popManager != null) {
			PopupManager.Instance.RequestPop(inputBlocker, false);
		}
		
		if(inputBlocker != null)  {
			inputBlocker.SetActive(false);
		}
	}
	
	public string GetCurrentMapNodeId() {
		
		if(currentMapNode != null) {
			return currentMapNode.nodeId;
		}
		
		return string.Empty;
	}
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	private void Initialize() {
		// The profile picture is requested only when online, logged in and with a user id.
		if(NetworkWrapper.Instance.IsOnline && Facebook.Unity.FB.IsLoggedIn && !string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId)) {
		    NetworkWrapper.Instance.GetProfileImage("me",OnFBCallback);
		}
		
		CreateInputBlocker();

		// The first placement needs the map nodes, so it waits for the loaded event when they are
		// not ready yet.
		if (!MapManager.instance.MapNodesReady()) {
			MapManager.instance.MapNodesLoadedEvent += OnMapNodesLoaded;
		} else {
		    StartCoroutine(MoveToNextLevel(true));
		}
	}
	
	void OnMapNodesLoaded() {
		StartCoroutine(MoveToNextLevel(true));
	}
	
	void InitializeSpline() {
		if(spline == null) {
			spline = gameObject.GetComponent<PlayerTokenSpline>();
			spline.Initialize();
		}
	}
	
	//handles animations of token to current node
	IEnumerator MoveAndSelectNode(bool suppressGateUnlockDialog = false)
	{
		// Catches the token up when a level was unlocked past the maximum reached. It then looks
		// at the node for the current level and may show the friend passed or gate unlock dialog.
		DataManager dm = DataManager.Instance;
		Player player = dm.GetCurrentPlayer();
		int lastUnlockedLevelIndex = dm.GetLastUnlockedLevelIndex();
		string maxLevelId = player.MaximumLevelIdReached;
		int maxLevelIndex = dm.GetLevelIndexById(maxLevelId);

		//this condition occurs when the user gets a new high score on a previous level
		if (lastUnlockedLevelIndex > maxLevelIndex)
		{
			// Yielding waits for the whole animated move before the node lookup below.
			yield return StartCoroutine(MoveToNextLevel(false));
		}

		string levelId = player.CurrentLevelId;
		currentMapNode = MapManager.instance.GetNearestNodeForLevel(levelId);
		
		switch(currentMapNode.NodeType())
		{
			case MapNodeType.LEVEL :
				//only show friend passed popup if moving to a new node and only if facebook is connected
				//last currentIndex should equal (lastIndex - 1) indicating a move
				if (maxLevelIndex == lastUnlockedLevelIndex - 1)
				{
					string lastLevelPlayed = player.LastPlayedLevelId;
					ServerLevelData levelData = player.GetLevelDataViaId(lastLevelPlayed);
					//if user doesn't play again an fb friend has passed them 
					if (levelData.playCount == 1 && levelData.id != "L1") {
						//get list of friends
						var friends = player.facebookData.Friends;
	
						if (friends != null)
						{
							var passedFriends = new System.Collections.Generic.List<FbUserInfo>();
							int friendTokensLength = friends.Count;
							for (int i = 0; i < friendTokensLength; i++)
							{	
								//if the user's last played level is equal to the current level of the friend
								//then that friend has passed the player token
								if(friends[i].curLevelId == lastLevelPlayed)
								{
									passedFriends.Add(friends[i]);
								}
							}
						
							//show popup with friend that has passed the player token
							if(passedFriends.Count > 0)
							{
								// Next() is never negative, so the modulo is a valid index: Next()
								// = 17 with 3 friends picks index 2.
								FbUserInfo friend = passedFriends
									[RandomProvider.GetThreadRandom().Next()%passedFriends.Count];
								
								if(friend != null)
								{
									GameObject popupObject = PopupManager.Instance.RequestPushDialog(DialogType.FRIEND_PASSED);
									FriendPassedDialogController popup = popupObject.GetComponent<FriendPassedDialogController>();
									popup.Configure(friend);
								}
							}
						}
					}
				}
				break;
			
			case MapNodeType.GATE :
				GateNode gateNode = currentMapNode as GateNode;
				
				if (!suppressGateUnlockDialog)
				{
					MapManager.instance.DetermineIfGateUnlockDialogShouldShow(gateNode.nodeId);
				}
				break;
				
			default:
				break;
		}
	}
	
	IEnumerator MoveToNextLevel(bool skipAnim)
	{
		// Picks the level the token should stand on and places or moves it there. The first call,
		// with no previous node, places it on the current level without animation. Later calls aim
		// at the last unlocked level.
		bool forceSkipAnim = false;
		
		prevNode = currentMapNode;
		// Cleared so that an early yield break leaves no stale node; GetCurrentMapNodeId returns
		// an empty string meanwhile.
		currentMapNode = null;
		
		DataManager dm = DataManager.Instance;
		
		if(dm == null || dm.GetCurrentPlayer() == null) {
			Debug.LogWarning("DataManager is null or current player is null!");
			yield break;
		}
		
		string currentLevelId = dm.GetCurrentPlayer().CurrentLevelId;
		string nextLevelId = dm.GetLevelIdByIndex(dm.GetLastUnlockedLevelIndex());
		
		//winning doesn't always = beating a level, need to validate conditions
		LevelResultNotification lastResult = dm.lastResultNotification;
		
		// A new high score on a level played only once keeps the current level id. Every other
		// case targets the last unlocked level.
		if (lastResult != null && !string.IsNullOrEmpty(lastResult.result.Id) && lastResult.type == ResultNotificationType.NEW_HIGHSCORE)
		{
			ServerLevelData data = dm.GetCurrentPlayer().GetLevelDataViaId(currentLevelId);
			
			if (data.playCount > 1)
			{
				//positive result but set but not really a win
				//set current level to the next level
				currentLevelId = nextLevelId;
			}
		}
		else
		{
			//set current level to next level, default behavior
			currentLevelId = nextLevelId;
		}
		
		// With no unlocked level id, the token falls back to "L1".
		if (string.IsNullOrEmpty(nextLevelId))
		{
			currentLevelId = "L1";
		}
		//token needs to be initialized on current level instead of next level the first time
		if (prevNode == null)
		{
			//node doesn't exist in map, log warning and deactivate token
			if (!MapManager.instance.ContainsMapNode(currentLevelId))
			{
				Debug.LogWarning("Current Level Id (" + currentLevelId + ") is not in the Map!");
				gameObject.SetActive(false);
			}
			
			currentMapNode = MapManager.instance.GetNearestNodeForLevel(currentLevelId);
		
			forceSkipAnim = true;
		}
		else
		{	
			//node doesn't exist in map, log warning and deactivate token
			if (!MapManager.instance.ContainsMapNode(nextLevelId))
			{
				Debug.LogWarning("Next Level Id (" + nextLevelId + ") is not in the Map!");
				gameObject.SetActive(false);
				yield break;
			}
			
			currentMapNode = MapManager.instance.GetNearestNodeForLevel(nextLevelId);
			
			// Same node as before, so there is nothing to animate.
			if(currentMapNode.nodeId == prevNode.nodeId) {
				forceSkipAnim = true;
			}
		}

		//set node's "can be played" to true and select
		if(currentMapNode != null && currentMapNode is LevelNode)
		{
			((LevelNode)currentMapNode).IsUnlocked = true;
			//this could be first load or previous level was a pass level...select the node
			if (lastResult == null)
			{
				((LevelNode)currentMapNode).SelectNode(false);
			}
			//node has been won, need to move token to near this node
			//this condition needs to take into account scenario with a previous a level won 
			//with a new high score, don't want to animate in either case when amount = 1
			//or when previous level was won or lost
			else if (lastResult.result.Win)
			{
				if (!skipAnim)
				{
					((LevelNode)currentMapNode).SelectNode(false);
				}
			}
			else
			{
				//only select node if it is a fail...continuingAfter fail would set fail to false
				//due to logic immediately after continue...pass this as true to avoid reseting 
				//fail to false if user re-enters game after a fail
				((LevelNode)currentMapNode).SelectNode(false);
			}
		}
		
		//move, no dialog
		if (skipAnim || forceSkipAnim)
		{
			transform.position = currentMapNode.playerTokenTransform.position;
		}
		//move and dialog
		else
		{
			// The blocker is pushed before the 0.5 s wait and popped after the move, so taps
			// cannot start anything mid-move.
			EnableInputBlocker();
			yield return new WaitForSeconds(0.5f);
			// The spline is built on the first animated move, when map nodes exist.
			InitializeSpline();
			yield return StartCoroutine(spline.MoveCoroutine(gameObject, prevNode.nodeId, currentMapNode.nodeId, moveSpeed));
			DisableInputBlocker();
		}
	}
	
	void RegisterListeners()
	{
		// The flag keeps listeners registered once, even though both OnDisable and OnDestroy
		// unregister.
		if(!isListenerRegistered)
		{
			EventDispatcher.AddListener(SlingoEventType.POPUP_CLOSED, OnPopupClosed);
			EventDispatcher.AddListener(SlingoEventType.CLOUD_REVEALED, OnCloudReveal);
			EventDispatcher.AddListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
			isListenerRegistered = true;
		}
	}
	
	void UnregisterListeners()
	{
		if(isListenerRegistered)
		{
			EventDispatcher.RemoveListener(SlingoEventType.POPUP_CLOSED, OnPopupClosed);
			EventDispatcher.RemoveListener(SlingoEventType.CLOUD_REVEALED, OnCloudReveal);
			EventDispatcher.RemoveListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
			isListenerRegistered = false;
		}
	}
	
	void OnPlayerDataChanged(IEvent evt) {
		if(NetworkWrapper.Instance.IsOnline && Facebook.Unity.FB.IsLoggedIn) NetworkWrapper.Instance.GetProfileImage("me",OnFBCallback); // only the picture follows the player data: no second input blocker or node subscription
	}
	
	//reveal complete event occurs after animation is done
	void OnCloudReveal(IEvent e) {	
		DataManager dm = DataManager.Instance;
		Player player = dm.GetCurrentPlayer();
		//this needs to happen first to force move animation to occur
		player.CurrentLevelId = DataManager.Instance.GetLevelIdByIndex(dm.GetLastUnlockedLevelIndex());
		
		//handle movement from/to nodes instantly with logic to suppress dialogs
		StartCoroutine(MoveAndSelectNode(true));
	}
	
	//after win and keep playing, player check if new node is unlocked
	void OnPopupClosed(IEvent evt) {
		PopupClosedEvent pe = evt as PopupClosedEvent;
		
		if(pe != null && pe.DialogueType == DialogType.WIN) {
			
			DataManager dm = DataManager.Instance;
			Player player = dm.GetCurrentPlayer();	
			
			// Levels are compared by index, not by id.
			int currentId = dm.GetLevelIndexById(player.CurrentLevelId);
			int maximumId = dm.GetLevelIndexById(player.MaximumLevelIdReached);
			
			//don't want to move if not winning and user plays past the current node
			//scenario is won, load a node where current id > maximum, keep facebook friends visible and a keep playing after win
			//to make sure this is the original node the user was on we need to use the original maximum
			//core loop is unlock level -> win -> no unlock level etc
			if (currentId >= maximumId)
			{
				//can't be sure on node ordering, let the token controller 
				//figure out with it regardless based on level id
				StartCoroutine(MoveAndSelectNode(false));
			}
		}
	}
	
	void OnFBCallback(string id, Texture texture) {
		// A null texture is ignored, so a failed download keeps the current image.
		if(fbImage != null && texture != null) {
			fbImage.mainTexture = texture;
			fbImage.MakePixelPerfect();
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
		UnregisterListeners();
	}
}
