/*
 * Places map tokens for friends on levels the player is not on, with at most one token per level.
 * Tokens are built at Start if detailed friend data is already loaded, or when a friend-data event
 * arrives. StartCreatingTokens first waits for the player's current map node, then
 * SetupFriendToken walks the friend list. Going offline destroys every token except the prefab and
 * clears the claimed levels, so a later rebuild can place them again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.player;
using com.pellano.slingo.analytics;
using com.pellano.slingo.utils;
using System.Collections.ObjectModel;
using com.pellano.slingo;
using com.pellano.slingo.events;

public class FriendTokenGroupController : MonoBehaviour {

	public FriendTokenController friendTokenPrefab;
	public PlayerTokenController PlayerToken;
	
	/// <summary>
	/// Holds level ids that already have a token or a pending image fetch. A level is claimed
	/// before its image arrives.
	/// </summary>
	private List<string> friendLevels;
	private string playerCurrentLevel;
	
	void Start () {
		friendLevels = new List<string>();
		// The prefab stays hidden. DestroyFriendTokens spares it if it is among the children.
		friendTokenPrefab.gameObject.SetActive(false);
		if (NetworkWrapper.Instance.DetailedFriendDataRetrieved) {
			StartCoroutine(StartCreatingTokens());
		}
		EventDispatcher.AddListener(SlingoEventType.FRIEND_DATA_RETRIEVED, OnFbFriendData);
		EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetChange);
	}
	
	void OnDestroy() {
		EventDispatcher.RemoveListener(SlingoEventType.FRIEND_DATA_RETRIEVED, OnFbFriendData);
		EventDispatcher.RemoveListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetChange);
	}
	
	protected IEnumerator SetupFriendToken() {
		Player player = DataManager.Instance.GetCurrentPlayer();

		ReadOnlyCollection<FbUserInfo> fbFriendDatas = player.facebookData.Friends;
		if (fbFriendDatas == null || fbFriendDatas.Count == 0) {
			DestroyFriendTokens();
			yield break;
		}
		
		int curFriendIndex = 0;
		while ( curFriendIndex < fbFriendDatas.Count) {
			var userInfo = fbFriendDatas[curFriendIndex];
			// Skips friends with no level, a level already claimed, or the player's own level. For
			// example, two friends on level 12 give one token, for whichever comes first in the
			// list.
			if (!String.IsNullOrEmpty(userInfo.curLevelId) && !friendLevels.Contains(userInfo.curLevelId) && userInfo.curLevelId != playerCurrentLevel) {
				friendLevels.Add(userInfo.curLevelId.Clone() as string);
				if (userInfo.image != null) {
					OnExistingImage(userInfo);
				} else {
					var fbResult = NetworkWrapper.Instance.GetProfileImage(userInfo, (string facebookId, Texture texture) => {
							userInfo.image = texture;
							OnExistingImage(userInfo);
						});

					var serverConfig = DataManager.Instance.serverConfig;
					// When the TLS web request key is "true", the loop moves on without waiting,
					// so several image fetches can run at once. Otherwise each fetch is awaited
					// frame by frame before the next friend.
					bool optimize = serverConfig.ContainsKey(ServerConfig.MOBILE_TLS_WEBREQUEST_ENABLED)
						&& serverConfig[ServerConfig.MOBILE_TLS_WEBREQUEST_ENABLED] == "true";
					if (!optimize) {

						while (!fbResult.IsCompleted) {
							yield return null;
						}
					}
				}
			}
			
			curFriendIndex++;
		}
	}

	private void CreateToken(FbUserInfo userInfo, Texture image) {
		if (friendTokenPrefab != null) {
			var token = (FriendTokenController) Instantiate(friendTokenPrefab);
			
			token.transform.parent = transform; 
			token.transform.localPosition = Vector3.zero;
			token.transform.localScale = Vector3.one;
			token.gameObject.SetActive(true);
			
			// set photo
			var image2D = token.GetComponentInChildren<UITexture>();
			image2D.mainTexture = image;
			image2D.MakePixelPerfect();

			if (userInfo.image == null) {
				userInfo.image = image;
			}
			
			// The token is moved onto the player-token anchor of the map node nearest the friend's
			// level.
			var node = MapManager.instance.GetNearestNodeForLevel(userInfo.curLevelId);
			
			token.transform.position = node.playerTokenTransform.position;
			token.Configure(userInfo);
			
			var dataManager = DataManager.Instance;
			if (dataManager.CanGiftFriendByGiftType(GiftType.SPIN, userInfo.id)) {
				token.EnableGift();	
			} else {
				token.DisableGift();
			}
		}
	}
	
	private void DestroyFriendTokens() {
		if (transform != null) {
			// Walks children from the last index down to 0, sparing the prefab's object.
			var childIndex = transform.childCount - 1;
			while (childIndex >= 0) {
				var child = transform.GetChild(childIndex--);
				if (child != null) {
					var childGo = child.gameObject;
					if (childGo != null) {
						if (friendTokenPrefab == null || childGo != friendTokenPrefab.gameObject) {
							Destroy(childGo);
						}
					}
				}
			}

			friendLevels.Clear();
		}
	}
	
	public void OnFbFriendData(IEvent evt) {
		StartCoroutine(StartCreatingTokens());
	}
	
	private IEnumerator StartCreatingTokens() {
		// Retries each frame until a player token is assigned and reports a non-empty node id.
		while (PlayerToken == null || PlayerToken.GetCurrentMapNodeId() == String.Empty) {
			yield return true;
		}
		playerCurrentLevel = PlayerToken.GetCurrentMapNodeId();
		yield return StartCoroutine(SetupFriendToken());
	}
	
	protected void OnExistingImage(FbUserInfo userInfo) {
		if (userInfo != null && userInfo.image != null && !String.IsNullOrEmpty(userInfo.curLevelId) 
			&& MapManager.instance != null && MapManager.instance.ContainsMapNode(userInfo.curLevelId)) {
			CreateToken(userInfo, userInfo.image);
		}
	}
	
	private void OnInternetChange(IEvent evt) {
		if (!((InternetConnectionChangeEvent)evt).isOnline) {
			DestroyFriendTokens();
		}
	}
}
