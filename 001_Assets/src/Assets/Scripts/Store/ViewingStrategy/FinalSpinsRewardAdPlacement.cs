/*
 * Final-spins rewarded placement whose enabled flag, per-level view limit and spin reward come
 * either from a SwrveComponent resource or from server config. useSwrve is evaluated again on
 * every read, so the source can change while the game runs. Completing a view counts it, marks it
 * watched and raises RewardClaimEvent. Closing without a completed view raises
 * RewardClaimCanceledEvent.
 */
using com.pellano.slingo;
using com.pellano.slingo.events;
using com.pellano.slingo.utils;

public class FinalSpinsRewardAdPlacement : BaseRewardAdPlacement 
{
    public FinalSpinsRewardAdPlacement (ServerConfig config, RewardAdPlacementType placementType, string biAdType, string biRewardType) :
                base(config, placementType, biAdType, biRewardType)
    {
        this.prefix = string.Format("ad.reward.finalspins.{0}", SystemUtils.GetPlatformString());
    }

    private bool useSwrve
    {
        // Swrve values are used only when the component exists and its resource says not to use
        // the game server configuration; a missing attribute defaults to true, which selects
        // server config.
        get { return SwrveComponent.Instance != null && !SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<bool>("final_spins_rewarded_video", "useGameServerConfiguration", true); }
    }

	protected override bool enabled
    {
        get 
        {
            if (this.useSwrve)
            {
                return SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<bool>("final_spins_rewarded_video", "featureEnabled", false);
            }
            else
            {
                return this.serverConfig.GetValue<bool>(ServerConfigEnum.RV_FINAL_SPINS_ENABLED.ToString(), false);
            }
		}
    }

	protected override uint maxViewsAllowed
	{
		get 
        {
            if (this.useSwrve)
            {
                // The defaults depend on the source: 0 views from Swrve and 5 from server config.
                return SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<uint>("final_spins_rewarded_video", "maxVideosPerLevel", 0);
            }
            else
            {
                return this.serverConfig.GetValue<uint>(ServerConfigEnum.RV_FINAL_SPINS_MAX_PER_LEVEL.ToString(), 5);
            }
        }
    }

    protected override int amountRewarded
    {
        get 
        {
            if (this.useSwrve)
            {
                // With Swrve, a missing attribute awards 0 spins; server config falls back to 1.
                return SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<int>("final_spins_rewarded_video", "spinsAwardedPerVideo", 0);
            }
            else
            {
                return this.serverConfig.GetValue<int>(ServerConfigEnum.RV_FINAL_SPINS_REWARD.ToString(), 1);
            }
        }
    }

	public override void SetRewardAdViewComplete()
	{
		// The count goes up before the watched flag is set, and AddCount stops at the limit.
		this.AddCount();
		base.SetRewardAdViewComplete();
		EventDispatcher.TriggerEvent(new RewardClaimEvent());
	}

	public override void SetRewardAdClosed()
	{
		// Checked before the base call clears the flag, so a watched video closes without a cancel
		// event.
		if(!this.isVideoWatched)
		{
			EventDispatcher.TriggerEvent(new RewardClaimCanceledEvent());
		}
		base.SetRewardAdClosed();
	}
}
