/*
 * Tracks the server's current character challenge and drives its client-side lifecycle. A
 * coroutine waits for the network layer. Then, once a second, it checks the cached challenge's
 * time window against predicted real time and raises events whenever that window changes. It also
 * polls the server on an interval that widens while no challenge is running. Server replies become
 * a Challenge whose leaderboard is filled in with Facebook names and images, which are cached per
 * Facebook id. Playing goes through a level token that must see ChallengeStart before
 * ChallengeCoins or ChallengeEnd, and failures show an error dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using TelmeVan.Development.MCM;
using static TelmeVan.Development.MCM.Tweaks;
using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using com.pellano.slingo.analytics;
using com.pellano.network;
using Facebook.MiniJSON;
using TelmeVan.Web;

namespace com.pellano.challenge
{
  public class ChallengeManager : MonoBehaviour
  {
		/// <summary>
		/// Tunable polling period used while a challenge is running, and the starting value of the
		/// backoff.
		/// </summary>
		[Bind(Name="challengeUpdateIntervalSecs", Description="Challenge manager update interval in seconds.")]
		static int updateIntervalSecs = 60;
		/// <summary>
		/// Upper bound on the backoff interval, reached while no challenge is active.
		/// </summary>
		[Bind(Name="challengeMaxUpdateIntervalSecs", Description="Challenge manager maximum update interval in seconds.")]
		static int maxUpdateIntervalSecs = 500;
		
    SlingoConfig slingoConfig { get { return ConfigManager.Instance.Config; } }

    Coroutine coroutine;
		/// <summary>
		/// Current polling gap in seconds: reset to updateIntervalSecs while a challenge is active,
		/// and grown by 3% per poll otherwise.
		/// </summary>
		long currentChallengeInterval = updateIntervalSecs;
		/// <summary>
		/// Predicted real time, in seconds, after which the next poll fires; zero makes the first
		/// loop pass poll at once.
		/// </summary>
		long nextUpdateTimeSecs = 0L;
    /// <summary>
    /// Most recent challenge from the server, shared by every time query below. Null means none is
    /// known, and it is kept through the tally window even when the server reports none.
    /// </summary>
    Challenge lastQueriedChallenge = null;
		/// <summary>
		/// Facebook info keyed by Facebook id, filled by the fetch coroutine. It is emptied when a
		/// challenge stops being active, so names and images are fetched again for the next one.
		/// </summary>
		Dictionary<string,FbUserInfo> cachedFbUserInfo = new Dictionary<string,FbUserInfo>();
        
    void Start()
    {
      coroutine = StartCoroutine(RunService());
    }

    void OnDestroy()
    {
      // Stops the polling loop so it does not keep running after the component is destroyed.
      StopCoroutine(coroutine);
      coroutine = null;
    }

    IEnumerator RunService()
    {
      // Last seen states, so events fire on transitions instead of on every tick.
      bool currentActiveState = false;
      bool tallyingState = false;
			
			// Polling before the network layer is ready would have nothing to send through, so the
			// loop waits frame by frame.
			while (!NetworkWrapper.Instance.IsInitialized())
			{
				yield return null;
			}
			
      while (true)
      {
        bool challengeIsActive = IsChallengeRunning;
        bool resultsAreTallying = IsTallyingResults;
        long curTimeSecs = TimeUtils.PredictedRealTimeSecs();

        // Availability true is raised only on the inactive-to-active edge.
        if (!currentActiveState && challengeIsActive)
        {
          EventDispatcher.TriggerEvent(new CharsChallengeAvailabilityEvent(true));
          currentActiveState = true;
        }
        
        if (challengeIsActive)
        {
          EventDispatcher.TriggerEvent(new CharsChallengeTickEvent(GetRunningChallengeRemainingTimeSecs()));
        }

        // Tally ticks fire every second of the window; tallyingState remembers it so the done
        // event fires once, on the tick after tallying ends.
        if (resultsAreTallying)
        {
          EventDispatcher.TriggerEvent(new CharsChallengeTallyTickEvent(GetRemainingTallyTimeSecs()));
          tallyingState = true;
        }

        if (tallyingState && !resultsAreTallying)
        {
          EventDispatcher.TriggerEvent(new CharsChallengeTallyingDoneEvent());
          tallyingState = false;
        }

        // On the active-to-inactive edge, availability false is raised and cached Facebook info is
        // dropped. If the end falls straight into the tally window, tally start is raised as well.
        if (currentActiveState && !challengeIsActive)
        {
          EventDispatcher.TriggerEvent(new CharsChallengeAvailabilityEvent(false));
					cachedFbUserInfo.Clear();
          currentActiveState = false;

          if (resultsAreTallying)
          {
            EventDispatcher.TriggerEvent(new CharsChallengeTallyStartEvent());
          }
        }

        // Backoff with the defaults: while inactive the gap goes 60, 61 (61.8 truncated), 62, 63
        // and so on, never past 500. The first poll made while a challenge is active resets it to
        // 60. The flags used here were read before UpdateChallenge, whose reply arrives later
        // through callbacks.
        if (curTimeSecs > nextUpdateTimeSecs)
        {
          UpdateChallenge();
					if (challengeIsActive)
					{
						currentChallengeInterval = updateIntervalSecs;
					}
					else
					{
						currentChallengeInterval = Math.Min((long)(currentChallengeInterval * 1.03f), (long)maxUpdateIntervalSecs);
					}
          nextUpdateTimeSecs = curTimeSecs + currentChallengeInterval;
        }

        // A one-second tick keeps the countdown events in step with whole seconds.
        yield return new WaitForSeconds(1.0f);
      }
    }

    /// <summary>
    /// Active only when online, when the player has unlocked challenges, and when the time lies
    /// inside the start and end instants, both inclusive.
    /// </summary>
    public bool IsChallengeRunning
    {
      get
      {
        if (!NetworkWrapper.Instance.IsOnline) return false;
        
        Player player = DataManager.Instance.GetCurrentPlayer();
        if (player != null)
        {
          string maxLevel = player.MaximumLevelIdReached;
          // An empty max level hides the challenge, and ids starting with G pass. Other ids need a
          // numeric level of at least 6, so level 5 is hidden and 6 shows it. A null player skips
          // this gate.
          if (string.IsNullOrEmpty(maxLevel) || (!maxLevel.StartsWith("G") && DataManager.Instance.GetLevelIdAsInt(maxLevel) < 6)) return false;
        }
        
        if (lastQueriedChallenge == null) return false;

        // Server times are in milliseconds, so the predicted seconds are scaled before comparing.
        long curTimeMS = TimeUtils.PredictedRealTimeSecs() * 1000L;
        return (curTimeMS >= lastQueriedChallenge.StartDateMS && curTimeMS <= lastQueriedChallenge.EndDateMS);
      }
    }
    
    /// <summary>
    /// True from just after EndDateMS up to EndOfTallyResultsMS inclusive; unlike
    /// IsChallengeRunning, it ignores connectivity and level.
    /// </summary>
    public bool IsTallyingResults
    {
      get
      {
				if (lastQueriedChallenge == null) return false;

        long curTimeMS = TimeUtils.PredictedRealTimeSecs() * 1000L;
        return (curTimeMS > lastQueriedChallenge.EndDateMS && curTimeMS <= lastQueriedChallenge.EndOfTallyResultsMS);
      }
    }

    public Challenge GetLastQueriedChallenge()
    {
      return lastQueriedChallenge;
    }

    public long GetRunningChallengeRemainingTimeSecs()
    {
      if (lastQueriedChallenge == null) return 0;

      long curTimeSecs = TimeUtils.PredictedRealTimeSecs();
      // Integer division drops the sub-second part. With EndDateMS 1,000,500 and the clock at 940
      // s, the end is 1000 s and 60 is returned; past the end it clamps to 0.
      long endTimeSecs = lastQueriedChallenge.EndDateMS / 1000;
      if (curTimeSecs > endTimeSecs) return 0;
      return endTimeSecs - curTimeSecs;
    }
    
    public long GetRemainingTallyTimeSecs()
    {
      if (lastQueriedChallenge == null) return 0;

      long curTimeSecs = TimeUtils.PredictedRealTimeSecs();
      // Returns 0 before the challenge starts. Otherwise it counts down to the end of tallying, so
      // during the running phase it includes the remaining running time too.
      if (curTimeSecs < lastQueriedChallenge.StartDateMS / 1000) return 0;
      long endTimeSecs = lastQueriedChallenge.EndOfTallyResultsMS / 1000;
      if (curTimeSecs > endTimeSecs) return 0;
      return endTimeSecs - curTimeSecs;
    }

    /// <summary>
    /// Reads the id stored in the cc.lcp stat by a successful ChallengeEnd; -1 means nothing is
    /// stored or the value is not an integer.
    /// </summary>
    public int GetLastChallengeIdPlayed(Player player)
    {
      string lastChallengeId = player.GetStat("cc.lcp");
      if (string.IsNullOrEmpty(lastChallengeId)) return -1;
      try
      {
        int lastChallengeIdInt = System.Convert.ToInt32(lastChallengeId);
        return lastChallengeIdInt;
      }
      catch (System.Exception) { }
      return -1;
    }
    
    /// <summary>
    /// Clearing to empty makes GetLastChallengeIdPlayed return -1.
    /// </summary>
    public void ClearLastChallengeIdPlayed(Player player)
    {
      player.SetStat("cc.lcp", string.Empty);
    }

    /// <summary>
    /// Asks the server for the active challenge. The optional callback travels on the request's
    /// userData and is invoked by OnChallengeActiveSuccess once the challenge is stored or found
    /// absent. It is not called on failure.
    /// </summary>
    public void UpdateChallenge(Action successCallback = null)
    {
			ChallengeActiveRequest challengeActiveRequest = NetworkWrapper.Instance.GetActiveChallenge(OnChallengeActiveSuccess, OnChallengeActiveFailed);
      // When the wrapper returns null, no callback is attached.
      if (challengeActiveRequest != null) {
        challengeActiveRequest.userData = successCallback;;
      }
    }

    private void OnChallengeActiveSuccess(AbstractElreviaGameRequest request, Dictionary<string,object> response)
    {
      // Any missing key, bad cast or parse error, including a challenge type other than CHARS, is
      // swallowed. That leaves the cached challenge unchanged and the callback uncalled.
      try
      {
        bool success = (bool)response["success"];
        if (!success) return;

        // A null challenge clears the cache unless a tally is in progress, so results stay
        // readable until tallying ends.
        if (response["challenge"] == null)
        {
          // There's no active challenge.
          if (!IsTallyingResults) lastQueriedChallenge = null;

          Action completed = request.userData as Action;
          if (completed != null)
          {
            try
            {
              completed();
            }
            catch (Exception) { }
          }

          return;
        }

        // Storing happens only after the Facebook fetch finishes. A different id replaces the
        // cached challenge, while the same id updates the existing object in place so holders of
        // the reference see the new data.
        ParseChallengeAndLeaderboards(response, challenge => 
        {
          if (lastQueriedChallenge == null || lastQueriedChallenge.Id != challenge.Id)
          {
            lastQueriedChallenge = challenge;
          }
          else
          {
            lastQueriedChallenge.UpdateFrom(challenge);
          }

          Action completed = request.userData as Action;
          if (completed != null)
          {
            try
            {
              completed();
            }
            catch (Exception) { }
          }
        });
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Builds a Challenge from a reply holding challenge and leaderboard keys. The level arrives as
    /// a JSON string nested inside the JSON and is deserialized again before parsing into
    /// LevelData. The result reaches completeCallback only after the Facebook coroutine completes,
    /// so this call returns before the challenge is delivered. Throws for types other than CHARS.
    /// </summary>
    void ParseChallengeAndLeaderboards(Dictionary<string,object> json, Action<Challenge> completeCallback)
    {
      Dictionary<string,object> jsonChallenge = (Dictionary<string,object>)json["challenge"];
      string challengeType = (string)jsonChallenge["challengeType"];
      if (challengeType != "CHARS") throw new Exception("Only challenge type CHARS is supported atm.");
      int challengeId = System.Convert.ToInt32(jsonChallenge["id"]);
      long startTimeMS = System.Convert.ToInt64(jsonChallenge["startTime"]);
      long endTimeMS = System.Convert.ToInt64(jsonChallenge["endTime"]);
      long endOfTallyResultsMS = System.Convert.ToInt64(jsonChallenge["endOfTallyResults"]);
      Challenge.RewardType rewardType = (Challenge.RewardType)Enum.Parse(typeof(Challenge.RewardType), (string)jsonChallenge["rewardType"]);
      int rewardAmount = System.Convert.ToInt32(jsonChallenge["rewardAmount"]);
      Dictionary<string,object> jsonLevel = (Dictionary<string,object>)Json.Deserialize((string)jsonChallenge["level"]);
      ConfigParser configParser = new ConfigParser();
      LevelData level = configParser.ParseLevel(jsonLevel, this.slingoConfig);
      List<ChallengeLeaderboardPlayer> leaderboards = ParseLeaderboards((List<object>)json["leaderboard"]);
      // Only entries with a Facebook id are looked up; fillers and players without one keep their
      // defaults.
      string[] fbIds = leaderboards.Select(player => player.FacebookId).Where(facebookId => !string.IsNullOrEmpty(facebookId)).ToArray();

      var activeChallenge = new Challenge(challengeId, startTimeMS, endTimeMS, endOfTallyResultsMS, rewardType, rewardAmount, level, leaderboards);
      StartCoroutine(FetchAndWaitForFacebookInfosAndProfileImages(fbIds, fbUserInfos => {
        UpdateLeaderboardWithFacebookInfos(leaderboards, fbUserInfos);
        completeCallback(activeChallenge);
      }));
    }
		
		/// <summary>
		/// Overwrites display name and image only with non-empty values found for that entry's
		/// Facebook id; entries with no match are left unchanged.
		/// </summary>
		void UpdateLeaderboardWithFacebookInfos(List<ChallengeLeaderboardPlayer> leaderboards, List<FbUserInfo> fbUserInfos)
		{
			foreach (ChallengeLeaderboardPlayer lb in leaderboards)
			{
				FbUserInfo info = fbUserInfos.Find(info2 => { return info2.id == lb.FacebookId; });
				if (info != null)
				{
					if (!string.IsNullOrEmpty(info.FirstName)) lb.DisplayName = info.FirstName;
					if (info.image != null) lb.DisplayImage = info.image;
				}
			}
		}

    List<ChallengeLeaderboardPlayer> ParseLeaderboards(List<object> json)
    {
      List<ChallengeLeaderboardPlayer> leaderboard = new List<ChallengeLeaderboardPlayer>();
      // A field that fails to read stops filling that entry, but the entry is still added. A bad
      // row therefore keeps its position with default values.
      foreach (Dictionary<string,object> jsonPlayer in json)
			{
        ChallengeLeaderboardPlayer player = new ChallengeLeaderboardPlayer();
        try
        {
          player.PlayerId = System.Convert.ToInt64(jsonPlayer["playerId"]);
          player.FacebookId = (string)jsonPlayer["playerFBId"];
          player.Score = System.Convert.ToInt64(jsonPlayer["score"]);
        }
        catch (System.Exception) { }
        leaderboard.Add(player);
      }

      // Pads to at least two entries with a placeholder named Char scoring 10000: an empty list
      // gains two, a single entry gains one.
      if (leaderboard.Count < 2)
      {
        for (int i = leaderboard.Count; i < 2; i++)
        {
          ChallengeLeaderboardPlayer filler = new ChallengeLeaderboardPlayer();
          filler.DisplayName = "Char";
          filler.DisplayImage = (Texture2D)Resources.Load("Textures/friendchar_360", typeof(Texture2D));
          filler.Score = 10000L;
          leaderboard.Add(filler);
        }
      }
      return leaderboard;
    }

    void OnChallengeActiveFailed(AbstractElreviaGameRequest request)
    {
      // We have to assume here that there is no active challenge. We're not supplied a response message that helps distinguish
      // if it's a failed HTTP connection vs. no challenge functioning.
      if (!IsTallyingResults) lastQueriedChallenge = null;
    }
    
    /// <summary>
    /// Updates the leaderboards with the most current info available.
    /// </summary>
    public void UpdateLeaderboards()
    {
      // Nothing to refresh without a known challenge.
      if (lastQueriedChallenge == null) return;
      
      NetworkWrapper.Instance.GetChallengeLeaderboard(lastQueriedChallenge.Id, OnUpdateLeaderboardSuccess, OnUpdateLeaderboardFail);
    }
    
    void OnUpdateLeaderboardSuccess(AbstractElreviaGameRequest request, Dictionary<string,object> response)
    {
      try
      {
        bool success = (bool)response["success"];
        if (!success) return;
        
        ChallengeLeaderboardRequest req = (ChallengeLeaderboardRequest)request;
        List<ChallengeLeaderboardPlayer> leaderboards = ParseLeaderboards((List<object>)response["leaderboard"]);
        // The reply is applied only if the cached challenge still has the id the request was made
        // for, so a late reply for an earlier challenge is dropped.
        if (lastQueriedChallenge != null && lastQueriedChallenge.Id == req.ChallengeId)
        {
          lastQueriedChallenge.UpdateLeaderboard(leaderboards);
        }
      }
      catch (Exception) { }
    }
    
    void OnUpdateLeaderboardFail(AbstractElreviaGameRequest request)
    {
      
    }
    
    /// <summary>
    /// Fetches one challenge's results. failCallback runs for a failed request, success false, a
    /// null challenge or any parse error. successCallback receives the parsed challenge after the
    /// Facebook fetch. This path never touches lastQueriedChallenge.
    /// </summary>
    public void GetChallengeResult(int challengeId, Action<Challenge> successCallback, Action failCallback)
    {
      NetworkWrapper.Instance.GetChallengeResult(challengeId, (request, response) => 
      {
        try
        {
          bool success = (bool)response["success"];
          if (!success)
          {
            failCallback();
            return;
          }
          
          if (response["challenge"] == null)
          {
            failCallback();
            return;
          }
          
          ParseChallengeAndLeaderboards(response, successCallback);
        }
        catch (Exception) 
        {
          failCallback();
        }
      }, (request) => 
      {
        failCallback();
      });
    }

		/// <summary>
		/// Resolves Facebook info for the given ids, asking Facebook only for ids not yet cached,
		/// then waits frame by frame for the info request and each image request. The callback gets
		/// cached entries in the order of fbIds. Ids without info are left out, as are uncached
		/// ones when the request reports an error.
		/// </summary>
		IEnumerator FetchAndWaitForFacebookInfosAndProfileImages(string[] fbIds, Action<List<FbUserInfo>> completeCallback)
		{
			FacebookManager fbManager = NetworkWrapper.Instance.GetFacebookManager();
			string[] uncachedFdIds = fbIds.Where(id => !cachedFbUserInfo.ContainsKey(id)).ToArray();
			if (uncachedFdIds.Length > 0)
			{
				FacebookManager.FBAsyncResult result = fbManager.RetrieveFacebookUserInfoForPlayers(uncachedFdIds, null, null);
				while (!result.IsCompleted)
				{
					yield return null;
				}

				if (string.IsNullOrEmpty(result.Error))
				{
					List<FacebookManager.FBAsyncResult> imgResults = new List<FacebookManager.FBAsyncResult>();
					var fbUserInfos = ((List<FbUserInfo>)result.Result);
					foreach (FbUserInfo fbUser in fbUserInfos)
					{
						cachedFbUserInfo[fbUser.id] = fbUser;
						if (fbUser.image == null)
						{
							imgResults.Add(fbManager.GetProfileImage(fbUser, (string fbId, Texture texture) => {
								// The image lands on the cached object, which the result list
								// built below includes.
								cachedFbUserInfo[fbId].image = texture;
							}, (Action<string>)null));
						}
					}

					if (imgResults.Count > 0)
					{
						// Waits until every image request reports completion.
						while (imgResults.Any(r => { return !r.IsCompleted; }))
						{
							yield return null;
						}
					}
				}
			}

			List<FbUserInfo> fbInfos = new List<FbUserInfo>();
			foreach (string id in fbIds)
			{
				if (cachedFbUserInfo.ContainsKey(id)) fbInfos.Add(cachedFbUserInfo[id]);
			}
			completeCallback(fbInfos);
		}

    public LevelToken CreateLevelToken()
    {
      return new LevelToken();
    }

    /// <summary>
    /// Level token flow: ChallengeStart must come first, then ChallengeCoins calls, then
    /// ChallengeEnd. The guards throw ArgumentException when the token is in the wrong state.
    /// </summary>
    public ChallengeStartRequest ChallengeStart(LevelToken levelToken, int challengeId, List<PurchaseItem> itemsToPurchase)
    {
      if (levelToken.CurrentState != LevelToken.State.START_STATE) throw new System.ArgumentException("ChallengeStart() must be the first method called for this level token.");
      return NetworkWrapper.Instance.ChallengeStart(levelToken, challengeId, itemsToPurchase, OnChallengeStartSuccess, OnChallengeStartFailed);
    }

    private void OnChallengeStartSuccess(AbstractElreviaGameRequest req, Dictionary<string,object> json)
    {
      try
      {
        bool success = (bool)json["success"];
        if (success)
        {
          // On success the server's new token is written into the level token through the request,
          // and a start gameplay event is logged. Success false or a bad reply falls through to
          // the error dialog.
          ChallengeStartRequest request = (ChallengeStartRequest)req;
          string newLevelToken = (string)json["token"];
          request.UpdateLevelToken(newLevelToken);
          
          DrareVanManager.Instance.GameplayEvent("charschallenge", "start");

          return;
        }
      }
      catch (Exception) {  }
      
      OnChallengeStartFailed(req);
    }
    
    private void OnChallengeStartFailed(AbstractElreviaGameRequest req)
    {
      ShowOopsDialog((int)ErrorCode.UNKNOWN_ERROR);
    }

    public ChallengeCoinsRequest ChallengeCoins(LevelToken levelToken, int challengeId, CoinAwardType type, int amount)
    {
      // Rejects a token that has not been started or has already ended.
      if (levelToken.CurrentState == LevelToken.State.START_STATE) throw new System.ArgumentException("ChallengeStart() must be the first method called for this level token.");
      
      if (levelToken.CurrentState == LevelToken.State.END_STATE) throw new System.ArgumentException("This level token is no longer valid as ChallengeEnd() was called on it.");
      
      return NetworkWrapper.Instance.ChallengeCoins(levelToken, challengeId, type, amount, OnChallengeCoinsSuccess, OnChallengeCoinsFailure);
    }
    
    private void OnChallengeCoinsSuccess(AbstractElreviaGameRequest req, Dictionary<string,object> json)
    {
      try
      {
        // Only a reply with success true returns quietly; anything else shows the error dialog.
        bool success = (bool)json["success"];
        if (success)
        {
          return;
        }
      }
      catch (Exception) { }
      
      OnChallengeEndFailure(req);
    }
    
    private void OnChallengeCoinsFailure(AbstractElreviaGameRequest req)
    {
      ShowOopsDialog((int)ErrorCode.UNKNOWN_ERROR);
    }
    
    public ChallengeEndRequest ChallengeEnd(LevelToken levelToken, Player player, int challengeId, ChallengeScoreResults result, Challenge challenge, Action completed)
    {
      if (levelToken.CurrentState == LevelToken.State.START_STATE) throw new System.ArgumentException("ChallengeStart() must be the first method called for this level token.");

      if (levelToken.CurrentState == LevelToken.State.END_STATE) throw new System.ArgumentException("This level token is no longer valid as ChallengeEnd() was called on it.");

      ChallengeEndRequest req = NetworkWrapper.Instance.ChallengeEnd(levelToken, player, challengeId, result, OnChallengeEndSuccess, OnChallengeEndFailure);
      // The completion callback and the challenge to update ride on userData for
      // OnChallengeEndSuccess.
      req.userData = new ChallengeEndUserData(completed, challenge);
      return req;
    }
    
    class ChallengeEndUserData
    {
      public Action CompletedCallback;
      public Challenge ActiveChallenge;
      public ChallengeEndUserData(Action completed, Challenge challenge)
      {
        this.CompletedCallback = completed;
        this.ActiveChallenge = challenge;
      }
    }
    
    private void OnChallengeEndSuccess(AbstractElreviaGameRequest req, Dictionary<string,object> json)
    {
      ChallengeEndRequest request = req as ChallengeEndRequest;
      try
      {
        bool success = (bool)json["success"];
        if (success)
        {
          Player player = DataManager.Instance.GetCurrentPlayer();
          // Records this challenge as the last one played, for GetLastChallengeIdPlayed.
          player.SetStat("cc.lcp", request.ChallengeId.ToString());

          ChallengeEndUserData userData = (ChallengeEndUserData)req.userData;
          List<ChallengeLeaderboardPlayer> leaderboards = ParseLeaderboards((List<object>)json["leaderboard"]);
					string[] fbIds = leaderboards.Select(player2 => player2.FacebookId).Where(facebookId => !string.IsNullOrEmpty(facebookId)).ToArray();
					// The passed challenge's leaderboard is replaced only after Facebook info
					// arrives. The completion callback below runs at once, so it may still see the
					// old leaderboard.
					StartCoroutine(FetchAndWaitForFacebookInfosAndProfileImages(fbIds, fbUserInfos => {
						UpdateLeaderboardWithFacebookInfos(leaderboards, fbUserInfos);
            userData.ActiveChallenge.UpdateLeaderboard(leaderboards);
					}));

          if (userData.CompletedCallback != null)
          {
            try
            {
              userData.CompletedCallback();
            }
            catch (Exception) { }
          }

          return;
        }
      }
      catch (Exception) { }
      
      OnChallengeEndFailure(req);
    }
    
    private void OnChallengeEndFailure(AbstractElreviaGameRequest req)
    {
      ShowOopsDialog((int)ErrorCode.UNKNOWN_ERROR);
    }
    
    /// <summary>
    /// Pushes an error dialog only when a popup manager exists and returns one. The action handed
    /// to the dialog switches to the map scene.
    /// </summary>
    private void ShowOopsDialog(int errorCode)
    {
      GameObject oopsDialog = null;
      if (PopupManager.Instance != null)
      {
        oopsDialog = PopupManager.Instance.RequestPushDialog(DialogType.ERROR);
      }
      
      ErrorMessagingData.ErrorDefinition def = ErrorMessagingData.GetErrorDefinition(errorCode, false);
      if (oopsDialog != null)
      {
        MessagingController control = oopsDialog.GetComponent<MessagingController>();
        control.Configure(def, () => {
            LoadingManager.SwitchToScene(SceneMode.MapMode);
        });
      }
    }
    
    /// <summary>
    /// Compares the top leaderboard entry's player id, as a string, with the current player's user
    /// id. Returns false when there is no challenge or no entries; filler entries carry a default
    /// id.
    /// </summary>
    public bool IsCurrentPlayerLeading()
    {
			bool leading = false;
			DataManager dataManager = DataManager.Instance;
			Challenge challenge = GetLastQueriedChallenge();
			if (challenge != null && dataManager != null && challenge.Leaderboard != null && challenge.Leaderboard.Count > 0)
			{
        leading = challenge.Leaderboard[0].PlayerId.ToString() == dataManager.GetCurrentPlayer().UserId;
			}
			return leading;
    }
  }
}
