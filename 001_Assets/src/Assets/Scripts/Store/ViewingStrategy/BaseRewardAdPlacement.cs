/*
 * Holds the state and rules for one rewarded ad placement: a watched flag for the current video, a
 * view count with a limit, and analytics labels. By default, the enabled flag and view limit come
 * from server config keys built from prefix, and the reward amount comes from a fixed key.
 * Subclasses override these properties or the completion and close hooks. RewardAdsManager calls
 * Reset before a video, SetRewardAdViewComplete on the reward callback and SetRewardAdClosed on
 * close.
 */
using System;
using UnityEngine;
using com.pellano.slingo;
using com.pellano.slingo.data;
using com.pellano.slingo.analytics;
using com.pellano.slingo.utils;
using com.pellano.slingo.events;
using TelmeVan.Debugging;

public class BaseRewardAdPlacement : IDisposable, IRewardAdPlacement
{
    public String LocationId { get; set;}

	protected ServerConfig serverConfig;
	protected RewardAdPlacementType rewardAdPlacementType;
	protected String biAdType;
	protected String biRewardType;
	private uint _count;
	protected bool isVideoWatched;
	/// <summary>
	/// Set by subclass constructors; the default enabled and maxViewsAllowed lookups append
	/// ".enabled" and ".cadence" to it.
	/// </summary>
	protected string prefix;

	public BaseRewardAdPlacement (ServerConfig config, RewardAdPlacementType placementType, String biAdType, String biRewardType)
	{
		this.serverConfig = config;
		this.rewardAdPlacementType = placementType;
        this.biAdType = biAdType;
        this.biRewardType = biRewardType;
	}

	#region public methods

	public RewardAdPlacementType GetRewardAdPlacementType()
	{
		return this.rewardAdPlacementType;
	}

	protected virtual int amountRewarded
	{
		// Falls back to 1 when the config has no ad.reward.coins value.
		get { return this.serverConfig.GetValue<int>("ad.reward.coins", 1); }
	}

	public int GetAmountRewarded()
	{
		return amountRewarded;
	}

    public String GetBIAdType()
    {
        return this.biAdType;
    }

    public String GetBIRewardType()
    {
        return this.biRewardType;
    }

	protected virtual bool enabled
	{
		get {return this.serverConfig.GetValue<bool>(this.prefix + ".enabled", false);}
	}

	public bool AreRewardAdsEnabled()
	{
		return this.enabled;
	}

	public void Reset ()
	{
		this.isVideoWatched = false;
	}

	public virtual void SetRewardAdViewComplete()
	{
		this.isVideoWatched = true;
	}

	public virtual void SetRewardAdClosed()
	{
		// Closing always clears the flag, so IsWatched reads true only between the reward callback
		// and the close.
		this.isVideoWatched = false;
    }

	protected virtual uint count
	{
		get { return this._count; }
		set { this._count = value; }
	}

	protected virtual uint maxViewsAllowed
	{
		// For example, a cadence of 3 allows three AddCount increments before IsLimitReached turns
		// true; without a config value the limit is 1.
		get { 	return this.serverConfig.GetValue<uint>(this.prefix + ".cadence", 1);}
	}

	public void SetCount(uint count)
	{
		this.count = count;
	}

	public virtual bool IsLimitReached()
	{
		return count >= maxViewsAllowed;
	}

	public bool IsWatched()
	{
		return this.isVideoWatched;
	}	


    public void AddCount()
    {
        // The count stops at the limit; for example, with a limit of 2 it goes 0, 1, 2 and then
        // stays at 2.
        if(!IsLimitReached())
        {
            this.count = this.count + 1;
        }
    }

    public void ResetCount()
    {
        this.count = 0;
    }

    public virtual uint GetCount()
    {
        return this.count;
    }

    public void Dispose()
    {
    }

	#endregion
}
