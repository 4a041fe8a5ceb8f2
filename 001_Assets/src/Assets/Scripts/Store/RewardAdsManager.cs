/*
 * Coordinates rewarded videos from the Supersonic agent across several placements. The private
 * constructor creates two persistent GameObjects: one forwards application pause to the agent, and
 * the other hosts SupersonicEvents. The constructor also subscribes to agent and game events. Init
 * starts the agent and builds one placement object per entry in availableRewardsPlacements from
 * the server config, and GAME_CONFIG_UPDATE rebuilds them. ShowRewardVideo shows a video and
 * remembers its placement as lastPlayedAd. The rewarded callback marks the matching placement as
 * watched, and the close callback reports the outcome to analytics and then tells the placement it
 * closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeVan.Development.MCM;
using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;
using com.pellano.slingo.utils;
using Supersonic;

public class RewardAdLocation
{
    public const string COIN_STORE_MAP = "coin_store_map";
    public const string TOP_BAR_MAP = "top_bar_map";
    public const string FINAL_SPINS = "final_spins";
}

public class RewardAdsManager
{
    private string appId;
    private string userId;
    private EventForwarder eventForwarder;
    /// <summary>
    /// Set by the init success and failure callbacks; while it is false, coming back online calls
    /// initRewardedVideo again.
    /// </summary>
    private bool inited;

    /// <summary>
    /// Filled by ParseGameConfig; a placement type missing from it reads as disabled, unavailable
    /// and unshowable.
    /// </summary>
    private Dictionary<RewardAdPlacementType, IRewardAdPlacement> adPlacements;
    /// <summary>
    /// The placement whose video was last started; set in ShowRewardVideo and cleared once the
    /// close callback has reported it.
    /// </summary>
    private IRewardAdPlacement lastPlayedAd;

    private static readonly RewardAdsManager instance = new RewardAdsManager();

    /// <summary>
    /// Used both as the location id for free power-up videos and as the source sent with the reward
    /// claim.
    /// </summary>
    private string freePUPSource = "rewarded_video";
    
    /// <summary>
    /// Placements to build, in order; their enum names are also the placement names given to the
    /// agent and matched in GetAdByCampaign.
    /// </summary>
    private readonly List<RewardAdPlacementType> availableRewardsPlacements = new List<RewardAdPlacementType>
    {
        RewardAdPlacementType.COIN_STORE,
        RewardAdPlacementType.LAST_SPINS,
        RewardAdPlacementType.FREE_PUP
    };

	private RewardAdsManager()
	{
        // This class is not a MonoBehaviour and gets no pause messages, so a component forwards
        // them through ApplicationPauseEvent.
        GameObject eventCapturer = new GameObject("Event Capturer");
        UnityEngine.Object.DontDestroyOnLoad(eventCapturer);
        this.eventForwarder = eventCapturer.AddComponent(typeof(EventForwarder)) as EventForwarder;
        
        if (this.eventForwarder != null)
        {
            eventForwarder.ApplicationPauseEvent += OnApplicationPause;
        }

        // Hosts the SupersonicEvents component that raises the static events subscribed to below.
        GameObject sonicEvents = new GameObject("SupersonicEvents");
        UnityEngine.Object.DontDestroyOnLoad(sonicEvents);
        sonicEvents.AddComponent(typeof (SupersonicEvents));

        this.adPlacements = new Dictionary<RewardAdPlacementType, IRewardAdPlacement>();

		AddRewardVideoEventListeners();
	}

    #region public methods

    public static RewardAdsManager Instance
    {
        get
        {
            return instance;
        }
    }

	public void Init(ServerConfig config)
	{
		// With a null config, the agent still starts but no placements are built, so the
		// dictionary keeps whatever it held.
		Agent.start();

        if (config != null)
        {
            ParseGameConfig(config);
        }
	}

    public bool AreRewardAdsEnabled(RewardAdPlacementType adType)
	{
        IRewardAdPlacement rewardAdPlacement = this.GetRewardAdPlacement(adType);
        // The placement's own flag is only the default passed to the rewardAdsEnabled tweak
        // lookup, so a set tweak wins either way.
        return Tweaks.GetBool("rewardAdsEnabled", rewardAdPlacement != null && rewardAdPlacement.AreRewardAdsEnabled());
	}

	public void SetApplicationsIds(string appId, string playerId)
	{
		this.appId = appId;
		this.userId = playerId;
		// The ids are kept so OnInternetConnectionChange can retry; the result comes back through
		// the init callbacks, which set inited.
		Agent.initRewardedVideo(this.appId, this.userId);
	}

    public void ResetCount(RewardAdPlacementType adType)
    {
        IRewardAdPlacement rewardAdPlacement = this.GetRewardAdPlacement(adType);
        if (rewardAdPlacement != null)
        {
            rewardAdPlacement.ResetCount();
        }
    }

    public bool IsRewardVideoAvailable(RewardAdPlacementType adType)
    {
        // The rewardVideosNotAvailable tweak turns every placement off before any other check.
        if(Tweaks.GetBool("rewardVideosNotAvailable", false))
        {
            return false;
        }

        IRewardAdPlacement rewardAdPlacement = this.GetRewardAdPlacement(adType);
        if (rewardAdPlacement == null)
        {
            return false;
        }

        if (Agent.isRewardedVideoAvailable())
		{
			// Passing false bypasses the per-placement view limits; the default of true leaves the
			// decision to the placement.
			bool rewardAdsLimitReached = Tweaks.GetBool("rewardAdsLimitReached", true);
			if(!rewardAdsLimitReached)
			{
				return true;
			}

            IRewardAdPlacement adPlacement = this.GetRewardAdPlacement(adType);
            if (adPlacement != null)
			{
				if(adPlacement.IsLimitReached() && adPlacement is TimeRewardAdPlacement)
				{
					TimeRewardAdPlacement ad = (TimeRewardAdPlacement)adPlacement;
				}

				// For example, a final-spins placement with count 5 and a limit of 5 returns
				// false.
				return !adPlacement.IsLimitReached();
			}
		}
		return false;
    }

    public void ShowRewardVideo(RewardAdPlacementType adType, String locationId = "")
    {
        if (this.IsRewardVideoAvailable(adType))
        {
            // The enum name is the placement name given to the SDK, and the rewarded callback
            // later matches it in GetAdByCampaign.
            Agent.showRewardedVideo(adType.ToString());

            // Cannot be null here, because IsRewardVideoAvailable returns false for a missing
            // placement; Reset clears an earlier watched flag so the close report covers this view
            // only.
            this.lastPlayedAd = this.GetRewardAdPlacement(adType);
            this.lastPlayedAd.Reset();
            this.lastPlayedAd.LocationId = locationId;

            // COIN_STORE and FREE_PUP both record the in-map event; LAST_SPINS records the in-game
            // one.
            if (adType == RewardAdPlacementType.COIN_STORE)
            {
                AdjustUtils.TrackEvent(AdjustEventId.REWARD_VIDEO_IN_MAP);
            }
            else if (adType == RewardAdPlacementType.LAST_SPINS)
            {
                AdjustUtils.TrackEvent(AdjustEventId.REWARD_VIDEO_IN_GAME);
            }
            else if (adType == RewardAdPlacementType.FREE_PUP)
            {
                AdjustUtils.TrackEvent(AdjustEventId.REWARD_VIDEO_IN_MAP);
            }
		}
    }

    private IRewardAdPlacement GetRewardAdPlacement(RewardAdPlacementType adType)
    {
        if (this.adPlacements.ContainsKey(adType))
        {
            return this.adPlacements[adType];
        }
        return null;
    }

    #endregion

    #region private methods

    private void ParseGameConfig(ServerConfig config)
    {
        // Clearing first makes each call a full rebuild, so the new placement objects start with a
        // view count of zero.
        this.adPlacements.Clear();

        int availableRewardsPlacementsCount = this.availableRewardsPlacements.Count;
        for (int i = 0; i < availableRewardsPlacementsCount; i++)
        {
            RewardAdPlacementType placement = this.availableRewardsPlacements[i];
            BaseRewardAdPlacement adPlacement = this.CreateRewardAdPlacement(placement, config);
            if (adPlacement != null)
            {
                this.adPlacements.Add(placement, adPlacement);
            }
        }
    }

    private BaseRewardAdPlacement CreateRewardAdPlacement(RewardAdPlacementType rewardAdPlacementType, ServerConfig config)
    {
        BaseRewardAdPlacement placement = null;
        if (rewardAdPlacementType == RewardAdPlacementType.COIN_STORE)
        {
            placement = new TimeRewardAdPlacement(config, rewardAdPlacementType, "rewarded_video_coin_store", "coins");
        }
        else if (rewardAdPlacementType == RewardAdPlacementType.LAST_SPINS)
        {
            placement = new FinalSpinsRewardAdPlacement(config, rewardAdPlacementType, "rewarded_video_last_spins", "lastSpins");
        }
        else if (rewardAdPlacementType == RewardAdPlacementType.FREE_PUP)
        {
            placement = new FreePUPRewardAdPlacement(config, rewardAdPlacementType, "rewarded_video_powerup", "powerup");
        }
        return placement;
    }

    /// <summary>
    /// Returns null for an unknown name, and also for a name that matches an enum whose placement
    /// was not built, because the loop stops at the first name match.
    /// </summary>
    private IRewardAdPlacement GetAdByCampaign(String campaignName)
    {
        int availableRewardsPlacementsCount = this.availableRewardsPlacements.Count;
        String campaignToSearch = campaignName;
        for (int i = 0; i < availableRewardsPlacementsCount; i++)
        {
            RewardAdPlacementType placement = this.availableRewardsPlacements[i];
            if (placement.ToString() == campaignToSearch)
            {
                IRewardAdPlacement adPlacement = this.GetRewardAdPlacement(placement);
                if (adPlacement != null)
                {
                    return adPlacement;
                }
                break;
            }
        }
        return null;
    }

    #endregion

    #region event callbacks

    private void AddRewardVideoEventListeners()
	{
		SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent += VideoStartEvent;
		SupersonicEvents.onVideoEndEvent += VideoEndEvent;
		EventDispatcher.AddListener(SlingoEventType.GAME_CONFIG_UPDATE, OnGameConfigUpdate);
		EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
	}

	private void RemoveRewardVideoEventListeners()
	{
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
		SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
		EventDispatcher.RemoveListener(SlingoEventType.GAME_CONFIG_UPDATE, OnGameConfigUpdate);
		EventDispatcher.RemoveListener (SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
	}

    /// <summary>
    /// Forwards Unity's pause and resume to the agent.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Agent.onPause();
        }
        else
        {
            Agent.onResume();
        }
    }

	private void VideoEndEvent()
	{
	}

	private void VideoStartEvent()
	{
	}

	private void VideoAvailabilityChangedEvent(bool available)
	{
		EventDispatcher.TriggerEvent(new RewardVideoAvailabilityChangedEvent(available));
	}
	
	private void RewardedVideoAdClosedEvent()
	{
		// Only closes of videos started through ShowRewardVideo are reported. The report runs
		// before SetRewardAdClosed because that call clears the watched flag the report reads.
		if (this.lastPlayedAd != null)
		{
            this.DispatchAdDisplayEvent();
			this.lastPlayedAd.SetRewardAdClosed();
			this.lastPlayedAd = null;
		}
	}

    private void DispatchAdDisplayEvent()
    {
        // true becomes 1 and false becomes 0.
        int watched = Convert.ToInt32(this.lastPlayedAd.IsWatched());
 
        string type = this.lastPlayedAd.GetBIAdType();
        string reward = this.lastPlayedAd.GetBIRewardType();
        int amount = this.lastPlayedAd.GetAmountRewarded();

		string source = "supersonic";

        DrareVanManager.Instance.DispatchAdDisplayEvent(source, type, watched, reward, amount);
    }

	private void RewardedVideoAdRewardedEvent(SupersonicPlacement ssp)
	{
		// If this arrives before the close callback, the report sends watched as 1; the
		// final-spins and free power-up placements also raise RewardClaimEvent here.
		IRewardAdPlacement adPlacement = this.GetAdByCampaign(ssp.getPlacementName());
        if (adPlacement != null)
		{
			adPlacement.SetRewardAdViewComplete();
		}
	}

	private void RewardedVideoAdOpenedEvent()
	{
	}
	
	private void RewardedVideoInitFailEvent(SupersonicError err)
	{
		this.inited = false;
	}

	private void RewardedVideoInitSuccessEvent()
	{
		this.inited = true;
	}

	private void OnGameConfigUpdate(IEvent evt)
	{
		GameConfigUpdateEvent gameConfigUpdateEvent = evt as GameConfigUpdateEvent;
		if (gameConfigUpdateEvent != null && gameConfigUpdateEvent.Config != null)
		{
			ParseGameConfig(gameConfigUpdateEvent.Config);
		}
	}

	private void OnInternetConnectionChange(IEvent evt)
	{
		bool isOnline = ((InternetConnectionChangeEvent) evt).isOnline;
		// Retries initialisation only when the connection returns, the last attempt did not
		// succeed, and SetApplicationsIds has stored both ids.
		if (isOnline && !inited && !string.IsNullOrEmpty(this.userId) && !string.IsNullOrEmpty(this.appId))
		{
			Agent.initRewardedVideo(this.appId, this.userId);
		}
	}

    public void PlayFreePUPVideo()
    {
        // With a video ready, the claim waits for the placement's claim event. With no video
        // ready, the reward is claimed at once without a video. When ads are disabled, nothing
        // happens.
        if (this.AreRewardAdsEnabled(RewardAdPlacementType.FREE_PUP))
        {
            if (IsRewardVideoAvailable(RewardAdPlacementType.FREE_PUP))
            {
                // The listeners attach before the video starts, so the claim or cancel event
                // raised during close is not missed.
                AttachFreePUPRewardClaimListeners();
                ShowRewardVideo(RewardAdPlacementType.FREE_PUP, this.freePUPSource);
            }
            else
            {
                TriggerFreePUPVideoClaim();
            }
        }
    }

    private void AttachFreePUPRewardClaimListeners()
    {
        EventDispatcher.AddListener(SlingoEventType.REWARD_CLAIM, OnFreePUPRewardClaimEvent);
        EventDispatcher.AddListener(SlingoEventType.REWARD_CLAIM_CANCELED, OnFreePUPRewardClaimCancelledEvent);
    }

    private void RemoveFreePUPRewardClaimListeners()
    {
        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM, OnFreePUPRewardClaimEvent);
        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM_CANCELED, OnFreePUPRewardClaimCancelledEvent);
    }

    private void OnFreePUPRewardClaimEvent(IEvent evt)
    {
        // Both listeners are removed on either outcome, so each free power-up video leads to at
        // most one claim.
        RemoveFreePUPRewardClaimListeners();
        TriggerFreePUPVideoClaim();
    }

    private void OnFreePUPRewardClaimCancelledEvent(IEvent evt)
    {
        RemoveFreePUPRewardClaimListeners();
    }

    private void TriggerFreePUPVideoClaim()
    {
        NetworkWrapper.Instance.ClaimAdReward(ClaimAdPlacementType.PUP_SWRVE_MSG, freePUPSource);
    }
    #endregion
}
