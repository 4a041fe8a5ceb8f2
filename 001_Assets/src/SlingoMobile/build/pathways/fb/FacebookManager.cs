/*
 * Wraps the Facebook Unity SDK for the game: SDK start-up, login, Graph API queries for the
 * player, permissions, friends and inbox requests, app requests, and profile images. Most
 * operations return an FBAsyncResult, a waitable handle completed by Signal or SignalWithError
 * from inside the SDK callback, and also invoke optional success and failure callbacks that are
 * replaced by no-ops when null. Login chains Initialize, the SDK login, and a coroutine that
 * starts four Graph queries at once, polls their handles each frame, and then builds a
 * FacebookPlayerInfo. Most Graph methods first require FB.IsLoggedIn and fail at once without it.
 * Outcomes are also broadcast as EventDispatcher events for listeners that hold no callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Facebook.Unity;
using Facebook.MiniJSON;

using UnityEngine;

using TelmeVan.Core;

using com.pellano.slingo;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.analytics;

namespace com.pellano.network
{
	/// <summary>
	/// Facebook manager.
	/// </summary>
	public class FacebookManager
	{
		/// <summary>
		/// Three entries; LoginToFacebook compares the granted-permission count with this length
		/// and reads index 1 (user_friends).
		/// </summary>
		private static readonly string[] facebookBasicPermissions = new string[3] { "public_profile", "user_friends", "email" };

		/// <summary>
		/// Holds the gift of the app request in flight so its callback can report a cancellation;
		/// it is reset to null after the callback, and a second AppRequest before the first
		/// callback replaces it.
		/// </summary>
		private FacebookAppRequest appRequest;

		// Result for signaling completion of the asynchronous request
		public class FBAsyncResult : IAsyncResult {
			/// <summary>
			/// Null or empty means success; readers test it with String.IsNullOrEmpty.
			/// </summary>
			public string Error;

			public FBAsyncResult() {
				AsyncState = null;
				// Starts unsignalled and is set once by Signal; callers can block on it or poll
				// IsCompleted, as OnFacebookLoginSuccess does.
				AsyncWaitHandle = new ManualResetEvent(false);

				CompletedSynchronously = false;
				IsCompleted = false;
				Error = null;
				Result = null;
			}

			public object AsyncState { get; protected set; }
			public WaitHandle AsyncWaitHandle { get; protected set; }
			public bool CompletedSynchronously { get; protected set; }
			public bool IsCompleted { get; protected set; }
			public object Result { get; protected set; }

			/// <summary>
			/// Result is written before IsCompleted, so a poller that sees completion also sees the
			/// result. A second call overwrites Result while the handle stays set.
			/// </summary>
			public void Signal(object result = null) {
				Result = result;

				CompletedSynchronously = true;
				IsCompleted = true;
				((ManualResetEvent)AsyncWaitHandle).Set();
			}

			/// <summary>
			/// Error is set before Signal, so it is visible once IsCompleted is true; Result is
			/// left null.
			/// </summary>
			public void SignalWithError(string errorMsg) {
				Error = errorMsg;
				Signal(null);
			}
		}


		public FacebookManager() {
			// Initialize decides whether to start the SDK from FB.IsInitialized, not from this
			// property.
			IsInitialized = false;
		}

		public bool IsInitialized { get; protected set; }
		public static string[] FacebookBasicPermissions {
			get { return FacebookManager.facebookBasicPermissions; }
		}

		/// <summary>
		/// Initialize the FacebookManager to use a particular app.
		/// </summary>
		/// <param name="appId"></param>
		/// <param name="hideUnityDelegate"></param>
		public FBAsyncResult Initialize(string appId, Action initCompleteCallback = null, Action<string> initFailedCallback = null, Action<bool> hideUnityDelegate = null) {
			// Returns a handle that is already signalled when the SDK was started earlier;
			// otherwise it returns a pending handle that the FB.Init completion callback signals.
			FBAsyncResult fbResult = new FBAsyncResult();
			// Each null callback becomes a no-op so the later calls need no guard.
			if (initCompleteCallback == null) {
				initCompleteCallback = () => { };
			}
			if (initFailedCallback == null) {
				initFailedCallback = x => {};
			}
			if (hideUnityDelegate == null) {
				hideUnityDelegate = x => { };
			}

			if (!Facebook.Unity.FB.IsInitialized) {
				// The start event fires only when a real FB.Init call is made, not on the
				// already-initialized branch.
				EventDispatcher.TriggerEvent(new FacebookInitStartEvent());
				// Initialize the Facebook SDK
				Facebook.Unity.FB.Init(appId
					, true
					, true
					, true
					, false
					, true
					, null
					, "en_US"
					, shouldPause => { hideUnityDelegate(shouldPause); }
					 , () => {
						// Catches exceptions from ActivateApp and from the caller's
						// initCompleteCallback. If the callback throws after Signal,
						// SignalWithError replaces the success with the exception message.
						// initFailedCallback is not called on this path.
						try {
							if (Facebook.Unity.FB.IsInitialized) {
								// Signal an app activation App Event
								Facebook.Unity.FB.ActivateApp();
								// The handle is signalled before the caller's callback runs, so it
								// reports only that initialization finished, not the work the
								// callback starts.
								if (initCompleteCallback != null) { fbResult.Signal(); initCompleteCallback(); }
								else { fbResult.Signal(); }
								EventDispatcher.TriggerEvent(new FacebookInitCompleteEvent());

							} else {
								// The SDK called back but still reports itself uninitialized.
								fbResult.SignalWithError("Facebook failed to initialize.");
								if (initFailedCallback != null) { initFailedCallback("Facebook failed to initialize."); }

								EventDispatcher.TriggerEvent(new FacebookInitFailEvent());
							}
						} catch(Exception e) {
							fbResult.SignalWithError(e.Message);
							EventDispatcher.TriggerEvent(new FacebookInitFailEvent());
						}
						
					}
				 );
				 // Pending here; the FB.Init completion callback signals it.
				 return fbResult;
			} else {
				// On this branch the callback runs before Signal, the reverse of the fresh-init
				// branch.
				if (initCompleteCallback != null) { initCompleteCallback(); }
				fbResult.Signal();
				return fbResult;
			}
		}

		/// <summary>
		/// Login to Facebook.
		/// </summary>
		public FBAsyncResult LoginToFacebook(string appId, IEnumerable<string> permissions, Action<FacebookPlayerInfo> loginSuccessCallback = null, Action<string> loginFailedCallback = null, Action<bool> hideUnityDelegate = null) {
			// The handle completes only when login and all four data queries have finished, or at
			// the first failure along that chain.
			FBAsyncResult fbResult = new FBAsyncResult();

			if (loginSuccessCallback == null) {
				loginSuccessCallback = x => {};
			}
			if (loginFailedCallback == null) {
				loginFailedCallback = x => {};
			}

			// If network is NOT available, go ahead and fire the login failed callback. No reason to
			// waste time talking with the Facebook API when it will fail anyway.
			if (!NetworkWrapper.Instance.IsOnline) {
				// Fails without calling Initialize or the SDK, and returns an already-signalled
				// handle.
				fbResult.SignalWithError("Network connection unavailable.");
				loginFailedCallback("Network connection unavailable.");
				return fbResult;
			}
			// Login starts only inside the init-success callback. Initialize's own handle is
			// discarded and this method's fbResult is completed further down the chain. When the
			// SDK is already up, this runs synchronously.
			Initialize(appId, () => {
				Facebook.Unity.FB.LogInWithReadPermissions(permissions, result => {
					// Success is judged by FB.IsLoggedIn rather than the result contents, so any
					// outcome that leaves the player logged out, including an SDK error, is
					// reported as a cancellation.
					if (!Facebook.Unity.FB.IsLoggedIn) {
						fbResult.SignalWithError("User cancelled facebook login.");
						loginFailedCallback("User cancelled facebook login.");
					} else {
						// A coroutine is needed because OnFacebookLoginSuccess waits across frames
						// for its four queries; fbResult is handed in so that it is completed
						// there.
						Coroutiner.StartCoroutine(
							OnFacebookLoginSuccess(fbResult, fbPlayerInfo => {
								// isRequest true means user_friends should be asked for later.
								// Granted entries {public_profile, email}: count 2 is not over 3,
								// so IsPermissionGranted decides. Four entries of any status:
								// false without that check, because RetrieveUserPermissions also
								// stores declined entries.
								bool isRequest = true;
								// This means there are more permissions than what we need to start best case scenario, so we don't need to ask again later.
								if (fbPlayerInfo.Permissions.Count > FacebookBasicPermissions.Length) {
									isRequest = false;
								// If the player has given us the user_friends permission, we don't need to ask for it again later.
								} else if (fbPlayerInfo.IsPermissionGranted(FacebookManager.FacebookBasicPermissions[1])) {
									isRequest = false;
								}
								EventDispatcher.TriggerEvent(new FacebookLoggedInEvent(isRequest));

								loginSuccessCallback(fbPlayerInfo);
							},
							loginFailedCallback)
						);
					}
				});
			}, error => {
				// The finally block ensures the handle is signalled even if the caller's failure
				// callback throws.
				try {
					loginFailedCallback(error);
				} finally {
					//signal on failure
					fbResult.SignalWithError(error);
				}
			}, hideUnityDelegate);
			// Usually still pending here; the login chain completes it.
			return fbResult;
		}

		#region LOG OUT
		/// <summary>
		/// Clears the SDK session and announces it at once, since the SDK call gives no completion.
		/// </summary>
		public void Logout() {
			FB.LogOut();

			// FB.LogOut has no callback, so just explicitly announce at the time we call LogOut
			EventDispatcher.TriggerEvent(new FacebookLoggedOutEvent());
		}
		#endregion

		/// <summary>
		/// Reaches out to Facebook to take inventory of all the permissions the player has granted us.
		/// </summary>
		/// <param name="successCallback"></param>
		/// <param name="failedCallback"></param>
		public FBAsyncResult FetchFacebookPlayerData(Action<FacebookPlayerInfo> successCallback = null, Action<string> failedCallback = null) {
			// Runs the same four-query aggregation as login but requires an existing session. When
			// logged out, only the handle reports the error; failedCallback is not invoked.
			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				// We're not logged in to Facebook. Let's fail out with an error message.
				fbResult.SignalWithError("Failed to fetch player data. Not logged in.");
			} else {
				Coroutiner.StartCoroutine(OnFacebookLoginSuccess(fbResult, successCallback, failedCallback));
			}
			return fbResult;
		}

		#region Private hooks
		// This method gets called by a success event when logging into Facebook
		private IEnumerator OnFacebookLoginSuccess(FBAsyncResult fbResult, Action<FacebookPlayerInfo> loginSuccessCallback, Action<string> loginFailedCallback)
		{
			// The four queries start immediately with their default limits (100 and 50), and each
			// checks FB.IsLoggedIn itself. The index order 0 player, 1 permissions, 2 friends, 3
			// invitable friends is what the checks below rely on.
			List<FBAsyncResult> multiResults = new List<FBAsyncResult>();
			multiResults.Add(RetrieveUserPlayerData());
			multiResults.Add(RetrieveUserPermissions());
			multiResults.Add(RetrieveFriendData());
			multiResults.Add(RetrieveInvitableFriendData());

			// Yields one frame at a time for as long as any handle is pending; there is no
			// timeout.
			while (!multiResults.TrueForAll(x => x.IsCompleted)) {
				yield return null;
			}

			FacebookPlayerInfo fbPlayerInfo = new FacebookPlayerInfo();

			// Results are checked in index order and the first failure reports and ends the
			// coroutine, so later results are dropped even when they succeeded. Exactly one of the
			// two callbacks runs. The Error strings carry the "[FACEBOOK] " prefix, so
			// loginFailedCallback receives the prefixed form.
			if (String.IsNullOrEmpty(multiResults[0].Error)) {
				// FB.API get me succeeded.
				fbPlayerInfo.PlayerInfo = (FbUserInfo)multiResults[0].Result;
			} else {
				// FB.API get me failed.
				loginFailedCallback((string)multiResults[0].Error);
				fbResult.SignalWithError(multiResults[0].Error);
				yield break;
			}
			
			if (String.IsNullOrEmpty(multiResults[1].Error)) {
				// FB.API get permissions succeeded.
				fbPlayerInfo.Permissions = (Dictionary<string, string>)multiResults[1].Result;
			} else {
				// FB.API get permissions failed.
				loginFailedCallback((string)multiResults[1].Error);
				fbResult.SignalWithError(multiResults[1].Error);
				yield break;
			}

			if (String.IsNullOrEmpty(multiResults[2].Error)) {
				// FB.API get friends succeeded.
				fbPlayerInfo.AppFriends = (List<FbUserInfo>)multiResults[2].Result;
			} else {
				// FB.API get friends failed.
				loginFailedCallback((string)multiResults[2].Error);
				fbResult.SignalWithError(multiResults[2].Error);
				yield break;
			}

			if (String.IsNullOrEmpty(multiResults[3].Error)) {
				// FB.API get invitable friends succeeded.
				fbPlayerInfo.NonAppFriends = (List<FbUserInfo>)multiResults[3].Result;
			} else {
				// FB.API get invitable friends failed.
				loginFailedCallback((string)multiResults[3].Error);
				fbResult.SignalWithError(multiResults[3].Error);
				yield break;
			}


			// Signal that we're done grabbing FB data and fire off success callback with all FB data.
			fbResult.Signal(fbPlayerInfo);
			loginSuccessCallback(fbPlayerInfo);

			// Fire off our success events which generic objects can tie into.
			EventDispatcher.TriggerEvent(new FacebookPlayerDataRetrievedEvent(fbPlayerInfo.PlayerInfo));
			EventDispatcher.TriggerEvent(new FacebookPermissionsRetrievedEvent(fbPlayerInfo.PlayerInfo));
			// Two events carry the same friend data, one Facebook-specific and one generic.
			EventDispatcher.TriggerEvent(new FacebookFriendDataRetrievedEvent(fbPlayerInfo.Friends));
			EventDispatcher.TriggerEvent(new FriendDataRetrievedEvent(fbPlayerInfo.Friends));
		}
		#endregion
	

		#region Permissions
		/// <summary>
		/// The handle's error has a "[FACEBOOK] " prefix, while failedCallback gets the bare
		/// message.
		/// </summary>
		public FBAsyncResult RetrieveUserPermissions(Action<Dictionary<string, string>> successCallback = null, Action<string> failedCallback = null) {
			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}

			FB.API("/me/permissions", HttpMethod.GET, delegate (IGraphResult result) {
				try {
					if (!String.IsNullOrEmpty(result.Error)) {
						// A Graph error is thrown so the single catch handles it together with
						// parse failures such as a missing "data" key or a failed cast.
						throw new Exception(result.Error);
					}

					// Turn the request into a dictionary
					Dictionary<string, object> request = (Dictionary<string, object>)result.ResultDictionary;

					// Pull permissions out of dictionary
					List<object> permissions = request["data"] as List<object>;

					// Put the array permissions into the dictionary
					Dictionary<string, string> permissionsDict = new Dictionary<string, string>();
					// If "data" is not a list, permissions is null and Count throws, which reports
					// the call as failed.
					int permissionCount = permissions.Count;
					for (var i = 0; i < permissionCount; i++) {
						// Entries lacking either key are skipped. Example: [{permission: email,
						// status: granted}, {permission: user_friends, status: declined}] gives
						// {email: granted, user_friends: declined}. A repeated permission name
						// makes Add throw and fails the whole call.
						var permission = permissions[i] as Dictionary<string, object>;
						if (!permission.ContainsKey("permission")) continue;
						if (!permission.ContainsKey("status")) continue;

						permissionsDict.Add(permission["permission"].ToString(), permission["status"].ToString());
					}

					fbResult.Signal(permissionsDict);
					successCallback(permissionsDict);
				} catch (Exception e) {
					fbResult.SignalWithError("[FACEBOOK] " + e.Message);
					failedCallback(e.Message);
				}
			});
			return fbResult;
		}
		#endregion

		#region Player Details
		/// <summary>
		/// Retrieves the Facebook user info for the player.
		/// </summary>
		public FBAsyncResult RetrieveUserPlayerData(Action<FbUserInfo> successCallback = null, Action<string> failedCallback = null) {
            // Requests only id, name and email, and FbUserInfo is built from the raw response
            // dictionary.
            FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}

			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			FB.API("/me?fields=id,name,email", HttpMethod.GET, delegate (IGraphResult response) {
				try {
					if (!String.IsNullOrEmpty(response.Error)) {
						throw new Exception(response.Error);
					}

					var dict = (Dictionary<string, object>)response.ResultDictionary;
					var fbUserInfo = new FbUserInfo(dict);

					fbResult.Signal(fbUserInfo);
					successCallback(fbUserInfo);
				} catch (Exception e) {
					fbResult.SignalWithError("[FACEBOOK] " + e.Message);
					failedCallback(e.Message);
				}
			});
			return fbResult;
		}

		/// <summary>
		/// Retrieves the Facebook user info for the player's friends.
		/// </summary>
		public FBAsyncResult RetrieveFriendData(int limit = 100, Action<List<FbUserInfo>> successCallback = null, Action<string> failedCallback = null) {
			// limit is sent in the query and applied again while parsing: with limit 100 and 120
			// returned entries, only the first 100 are kept. A missing or non-list "data" value
			// yields an empty list and still counts as success.
			FBAsyncResult fbResult = new FBAsyncResult();
			
			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			var query = string.Format("/me/friends?fields=id,name,picture.height(140).width(140)&limit={0}", limit);
			FB.API(query, HttpMethod.GET, delegate (IGraphResult response) {
				try {
					if (!String.IsNullOrEmpty(response.Error)) {
						throw new Exception(response.Error);
					}
					
					var dict = (Dictionary<string, object>)response.ResultDictionary;
					var fbFriendList = new List<FbUserInfo>();
					var fbPlayingFriendsList = new List<FbUserInfo>();
					var data = dict["data"] as List<object>;
					if (data != null) {
						var count = data.Count;
						for (var i = 0; i < count; i++) {
							var item = data[i] as Dictionary<string, object>;
							var fbInfo = new FbUserInfo(item);
							// Counts kept entries, so the cap applies to the result list and not
							// to the loop index.
							if (fbFriendList.Count < limit) {
								fbFriendList.Add(fbInfo);
								fbPlayingFriendsList.Add(fbInfo);
							}
						}
					}

					fbResult.Signal(fbFriendList);
					successCallback(fbFriendList);
				} catch (Exception e) {
					fbResult.SignalWithError("[FACEBOOK] " + e.Message);
					failedCallback(e.Message);
				}
			});
			return fbResult;
		}

		/// <summary>
		/// Retrieves the Facebook user info for the player's friends that can be invited to app, i.e. friends that are NOT currently playing the game.
		/// For Marketing mandate, setting limit default to 50 when making the request.
		/// </summary>
		public FBAsyncResult RetrieveInvitableFriendData(int limit = 50, Action<List<FbUserInfo>> successCallback = null, Action<string> failedCallback = null) {
			// Unlike RetrieveFriendData, a missing or non-list "data" value throws here and fails
			// the call; limit is applied only in the query.
			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			var query = string.Format("/me/invitable_friends?fields=id,name,picture.height(140).width(140)&limit={0}", limit);
			FB.API(query, HttpMethod.GET, delegate (IGraphResult response) {
				try {
					if (!String.IsNullOrEmpty(response.Error)) {
						throw new Exception(response.Error);
					}

					var dict = (Dictionary<string, object>)response.ResultDictionary;
					var data = dict["data"] as List<object>;
					var count = data.Count;
					var fbFriendList = new List<FbUserInfo>();
					for (var i = 0; i < count; i++) {
						var item = data[i] as Dictionary<string, object>;
						var fbInfo = new FbUserInfo(item);
						fbFriendList.Add(fbInfo);
					}

					fbResult.Signal(fbFriendList);
					successCallback(fbFriendList);
				} catch (Exception e) {
					fbResult.SignalWithError("[FACEBOOK] " + e.Message);
					failedCallback(e.Message);
				}
			});
			return fbResult;
		}

		/// <summary>
		/// Retrieves the Facebook user info for an array of players by requested Facebook IDs.
		/// </summary>
		/// <param name="facebookIds"></param>
		public FBAsyncResult RetrieveFacebookUserInfoForPlayers(string[] facebookIds, Action<List<FbUserInfo>> successCallback = null, Action<string> failedCallback = null) {
			// Joins the IDs with commas into one Graph request. The response is keyed by ID, so
			// the result follows the response dictionary's enumeration order, not the order of
			// facebookIds, and a value that is not a dictionary fails the whole call.
			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}

			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			var query = String.Format("/?ids={0}&fields=id,name,first_name,last_name,email,gender,locale,timezone,picture.height(140).width(140)", String.Join(",", facebookIds));
			FB.API(query, HttpMethod.GET, delegate (IGraphResult response) {
				try {
					if (!String.IsNullOrEmpty(response.Error)) {
						throw new Exception(response.Error);
					}

					var dict = (Dictionary<string, object>)response.ResultDictionary;
					var fbFriendList = new List<FbUserInfo>();
					foreach(var kvp in dict) {
						var fbInfo = new FbUserInfo((Dictionary<string, object>)kvp.Value);
						fbFriendList.Add(fbInfo);
					}

					fbResult.Signal(fbFriendList);
					successCallback(fbFriendList);
				} catch (Exception e) {
					fbResult.SignalWithError("[FACEBOOK] " + e.Message);
					failedCallback(e.Message);
				}
			});
			return fbResult;
		}
		#endregion

		#region Messages

		/// <summary>
		/// limit goes as a request parameter rather than in the path. Errors reach the handle and
		/// the callback without the "[FACEBOOK] " prefix.
		/// </summary>
		public FBAsyncResult FetchMessages(int limit = 75, Action<List<InboxMessageData>> successCallback = null, Action<string> failureCallback = null) {
			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = x => {};
			}
			if (failureCallback == null) {
				failureCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failureCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			
			FB.API("/me/apprequests", HttpMethod.GET, 
				delegate (IGraphResult response) {
					try {
						var inboxMessages = new List<InboxMessageData>();

						if (!String.IsNullOrEmpty(response.Error)) {
							throw new Exception(response.Error);
						}

						if (response.ResultDictionary != null && response.ResultDictionary.ContainsKey("data")) {
							var data = response.ResultDictionary["data"] as List<object>;
							if (data != null) {
								var count = data.Count;
								for (var i = 0; i < count; i++) {
									var item = data[i] as Dictionary<string, object>;
									var firstname = string.Empty;
									Dictionary<string, object> from = null;
									if (item.ContainsKey("from")) {
										from = item["from"] as Dictionary<string, object>;
										if (from.ContainsKey("name")) {
											// Shortens the sender's name to first word plus last
											// initial: "First Middle Last" becomes "First L.", and
											// a single-word name stays as is.
											var arr = from["name"].ToString().Split(' ');
											firstname = arr[0];
											if (arr.Length > 1)
												firstname = firstname + " " + arr[arr.Length - 1].Substring(0, 1).ToUpper() + ".";
										}
									}
									
									// Requests without created_time are skipped entirely. Age is
									// now minus creation time: 19h59m is kept, while 20h, or 1 day
									// 2h, is dropped. A creation time 2 days in the future gives
									// Days of -2 and is dropped; 5 hours in the future gives Days
									// 0 and Hours -5 and is kept.
									if (item.ContainsKey("created_time") && item["created_time"] != null ) {
										var timeString = item["created_time"].ToString();
										var created = TimeUtils.ParseFacebookTime (timeString);
										var now = TimeUtils.PredictedRealDateTime();
										var timeDiff = now.Subtract (created);
								
										if (timeDiff.Days != 0 || timeDiff.Hours >= 20) {
											continue;
										}
									
										// "id", "message" and "data" are read without checks, so a
										// request missing one throws and fails the whole fetch.
										// "data" holds a JSON string that is deserialized into the
										// Gift.
										var invitation = new InboxMessageData {
											messageId = item["id"].ToString(),
											fromName = firstname,
											fromId = from == null || !from.ContainsKey("id") ? string.Empty : from["id"].ToString(),
											createdTime = created,
											message = item["message"].ToString(),
											giftData = new Gift(Json.Deserialize(item["data"].ToString()) as Dictionary<string, object>)
										};
										// canSend is left at its default unless DataManager allows
										// gifting this gift type back to the sender.
										if (DataManager.Instance.CanGiftFriendByGiftType(invitation.giftData.giftType, invitation.fromId)) {
											invitation.canSend = true;
										}
										inboxMessages.Add(invitation);
									}
								}
							}
						}
						fbResult.Signal(inboxMessages);
						successCallback(inboxMessages);
						// The event fires only on success, after the callback, and is also how
						// OnRemoveMessagesComplete's refetch delivers its results.
						EventDispatcher.TriggerEvent(new FacebookMessagesRetrievedEvent(inboxMessages));
					} catch (Exception e) {
						fbResult.SignalWithError(e.Message);
						failureCallback(e.Message);
					}
				},
				new Dictionary<string, string> { {"limit", limit.ToString()} });
			return fbResult;
		}
		#endregion
		#region App Request

		/// <summary>
		/// On success the callback gets the request ID and the recipient IDs, and the handle gets
		/// only the recipient list.
		/// </summary>
		public FBAsyncResult AppRequest(string message, string[] to, int? maxRecipients, string data, string title, Action<string, List<string>> successCallback = null, Action<string> failedCallback = null) {

			FBAsyncResult fbResult = new FBAsyncResult();

			if (successCallback == null) {
				successCallback = (x, y) => {};
			}
			if (failedCallback == null) {
				failedCallback = x => {};
			}
			if (!FB.IsLoggedIn) {
				fbResult.SignalWithError("[FACEBOOK] User is not logged in to Facebook.");
				failedCallback("User is not logged in to Facebook.");
				return fbResult;
			}
			// The gift is parsed before the dialog opens so the callback can label a cancellation;
			// null or empty data means no cancellation is tracked.
			appRequest = string.IsNullOrEmpty(data) ? null : new FacebookAppRequest(new Gift(Json.Deserialize(data) as Dictionary<string, object>));
            
            FB.AppRequest(message, to, null, null, maxRecipients, data, title, delegate (IAppRequestResult response) {
				try
				{
					var appResponse = response.ResultDictionary as Dictionary<string, object>;
					List<string> tolist;
					// A cancellation is logged to analytics but then falls through to the success
					// path. If response.To is null, the List constructor throws and the failure
					// path runs instead.
					if (response.Cancelled && appRequest != null && appRequest.gift != null) {
						DrareVanManager.Instance.SocialEvent("cancelled", "request", new Dictionary<string, string>() { { "RequestType", Gift.GetGiftString(appRequest.gift.giftType) } });
					}

					tolist = new List<string>(response.To);
					
					fbResult.Signal(tolist);
					successCallback(response.RequestID, tolist);
				}
				catch (Exception e) {
					fbResult.SignalWithError(e.Message);
					failedCallback(e.Message);
				}
				// Cleared after both the success and failure paths, so the next AppRequest starts
				// with no stale gift.
				appRequest = null;
			});
			return fbResult;
		}

		#endregion

		#region Get Profile Image

		/// <summary>
		/// Keyed by Facebook ID and checked by both GetProfileImage overloads before any network
		/// call; a hit is answered synchronously.
		/// </summary>
		private readonly Dictionary<string, Texture> fbProfileImageCache = new Dictionary<string, Texture>();
		/// <summary>
		/// Needs no login check. It makes two hops: a Graph query for the 140x140 picture URL, then
		/// a Downloader fetch to a temp file that is loaded into a texture.
		/// </summary>
		public FBAsyncResult GetProfileImage(string facebookID, Action<string, Texture> onComplete = null, Action<string> onFail = null) {
			FBAsyncResult fbResult = new FBAsyncResult();

			if (onComplete == null) {
				onComplete = (x, y) => {};
			}
			if (onFail == null) {
				onFail = x => {};
			}

			if (fbProfileImageCache.ContainsKey(facebookID)) {
				Texture profileImage = fbProfileImageCache[facebookID];
				fbResult.Signal(profileImage);
				onComplete(facebookID, profileImage);
				return fbResult;
			}

			FB.API(
				"/" + facebookID + "?fields=picture.width(140).height(140)",
				HttpMethod.GET,
				delegate(IGraphResult response) 
				{
					try
					{
						var dict = (Dictionary<string, object>)response.ResultDictionary;
						// A missing "picture", "data" or "url" key, or a failed cast, throws and
						// is reported through the catch below.
						var pic = (Dictionary<string, object>)dict["picture"];
						var picData = (Dictionary<string, object>)pic["data"];
						string url = (string)picData["url"];
						
						Downloader.Option option = new Downloader.Option();
						option.autoDispose = true;
						option.downloadSuccess = result =>
						{
							// Created at 1x1; LoadImage replaces the size with that of the decoded
							// image.
							Texture2D pixImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
							pixImage.LoadImage(File.ReadAllBytes(result.TempPath));
							

							fbResult.Signal(pixImage);
							onComplete(facebookID, pixImage);
						};
						
						option.downloadFailed = result =>
						{
							// Uses the exception message when one exists, otherwise a generic
							// message.
							string errorMessage = result.Exception == null ? "Failed to download profile image." : result.Exception.Message ;
							fbResult.SignalWithError(errorMessage);
							onFail(errorMessage);
						};
				
						Downloader.Instance.StartDownload(url ,option);
					}
					catch (Exception e)
					{
						fbResult.SignalWithError(e.Message);
						onFail(e.Message);
					}
				});
			return fbResult;
		}

		/// <summary>
		/// Polls the WWW request once per frame, reports through the handle and the callbacks, and
		/// disposes the request when the using block ends.
		/// </summary>
		private IEnumerator DownloadProfileImage(FBAsyncResult result, FbUserInfo user, Action<string, Texture> onComplete, Action<string> onFail) {
			using (WWW www = (new WWW(user.imageUrl))) {
				while (!www.isDone) {
					yield return null;
				}

				if (String.IsNullOrEmpty(www.error)) {
					result.Signal(www.texture);
					onComplete(user.id, www.texture);
				} else {
					result.SignalWithError(www.error);
					onFail(www.error);
				}
			}
		}

		/// <summary>
		/// Tries three routes in order: cache, a download from user.imageUrl when present, and
		/// otherwise the ID-based overload, whose handle is returned.
		/// </summary>
		public FBAsyncResult GetProfileImage(FbUserInfo user, Action<string, Texture> onComplete = null, Action<string> onFail = null) {
			FBAsyncResult fbResult = new FBAsyncResult();

			if (onComplete == null) {
				onComplete = (x, y) => {};
			}
			if (onFail == null) {
				onFail = x => {};
			}
			if (fbProfileImageCache.ContainsKey(user.id)) {
				Texture profileImage = fbProfileImageCache[user.id];
				fbResult.Signal(profileImage);
				onComplete(user.id, profileImage);
				return fbResult;
			}
			if (!String.IsNullOrEmpty(user.imageUrl)) {
				// has an image url.
				var config = DataManager.Instance.serverConfig;
				// An exact, case-sensitive match: a missing key or a value such as "True" chooses
				// the WWW coroutine path instead of Downloader.
				bool configTLSEnabled = config.ContainsKey("mobile.tls.webrequest.enabled") && config["mobile.tls.webrequest.enabled"] == "true";
				if (configTLSEnabled) {
					Downloader.Option option = new Downloader.Option();
					option.retryCount = 1;
					option.downloadSuccess = result =>
					{
						// Unlike the ID-based overload, texture loading is wrapped so a read or
						// decode failure is reported instead of escaping the callback.
						try
						{
							// create profile image.
							Texture2D pixImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
							pixImage.LoadImage(File.ReadAllBytes(result.TempPath));
							
							// signal and call.
							fbResult.Signal(pixImage);
							onComplete(user.id, pixImage);
						}
						catch (Exception e)
						{
							fbResult.SignalWithError(e.Message);
							onFail(e.Message);
						}
					};
						
					option.downloadFailed = result =>
					{
						// With an exception message such as "timeout", the text becomes "Failed to
						// load profile image from FB. timeout".
						string errorMessage = "Failed to load profile image from FB.";
						if (result.Exception != null) {
							errorMessage = errorMessage + " " + result.Exception.Message;
						}
							
						// signal and call.
						fbResult.SignalWithError(errorMessage);
						onFail(errorMessage);
					};
				
					option.autoDispose = true;
					Downloader.Instance.StartDownload(user.imageUrl , option);
				} else {
					Coroutiner.StartCoroutine(DownloadProfileImage(fbResult, user, onComplete, onFail));
				}
				return fbResult;
			}

			// pass off to the other method.
			return GetProfileImage(user.id, onComplete);
		}
		#endregion

		/// <summary>
		/// Remove a message from the user's inbox.
		/// </summary>
		public FBAsyncResult RemoveMessage(string messageId, Action onComplete = null, Action<string> onFail = null) {
			// Sends a Graph DELETE for the request ID without a login check. Any non-null Error,
			// even an empty one, counts as failure.
			FBAsyncResult fbResult = new FBAsyncResult();
			if (onComplete == null) {
				onComplete = () => {};
			}
			if (onFail == null) {
				onFail = x => {};
			}
			FB.API("/" + messageId, HttpMethod.DELETE, delegate (IGraphResult result) {
				try {
					if (result.Error != null) {
						fbResult.SignalWithError(result.Error);
						onFail(result.Error);
						return;
					}

					// Success
					fbResult.Signal();
					onComplete();
				}
				catch(Exception e) {
					fbResult.SignalWithError(e.Message);
					onFail(e.Message);
				}
			});
			return fbResult;
		}
		

		/// <summary>
		/// Fetches the remaining messages after a message has been removed.
		/// </summary>
		private void OnRemoveMessagesComplete() {
			// Runs once for each removed message, so removing three messages triggers three
			// fetches; results arrive only through FacebookMessagesRetrievedEvent.
			FetchMessages(75);
		}
		
		/// <summary>
		/// Callback for signalling an error while trying to remove a message from the FB inbox.
		/// </summary>
		/// <param name="error"></param>
		private void OnRemoveMessagesFail(string error) {
		}

		/// <summary>
		/// Signals the FB API to remove the messages of the given gift type and returns the remaining messages.
		/// </summary>
		/// <param name="currentMessages">Current messages.</param>
		public List<InboxMessageData> RemoveMessagesFromInboxViaGiftType(IList<InboxMessageData> currentMessages, int giftType) {
			// Returns at once with the messages of other gift types; the deletions are
			// asynchronous and not awaited. Null input gives an empty list.
			var remainingMessages = new List<InboxMessageData>();
			if (currentMessages != null) {
				foreach (var message in currentMessages) {
					if (message.giftData.giftType == giftType) {
						RemoveMessage(message.messageId, OnRemoveMessagesComplete, OnRemoveMessagesFail);
					} else {
						remainingMessages.Add(message);
					}
				}
			}
			return remainingMessages;
		}

		/// <summary>
		/// Checks to see if the player has already reached the Door Gift Level to claim a door gift.
		/// </summary>
		/// <returns><c>true</c> if this instance is message outdated the specified inboxMessage; otherwise, <c>false</c>.</returns>
		/// <param name="inboxMessage">Inbox message.</param>
		public bool IsMessageOutdated(InboxMessageData inboxMessage) {
			// Only gift type 5 can be outdated. A level-reached index of 7 against a gate index of
			// 5 gives true, while equal indices give false. With no current player the result is
			// false.
			var isOutdated = false;

			if (inboxMessage.giftData.giftType == 5) {
				var player = DataManager.Instance.GetCurrentPlayer();
				if (player != null) {
					var indexLevelReached = DataManager.Instance.GetLevelIndexById(player.MaximumLevelIdReached);
					var indexAccumulateGate = DataManager.Instance.GetLevelIndexById (inboxMessage.giftData.gateId);
					if (indexLevelReached > indexAccumulateGate) {
						isOutdated = true;
					}
				}
			}
			return isOutdated;
		}
	}
}
