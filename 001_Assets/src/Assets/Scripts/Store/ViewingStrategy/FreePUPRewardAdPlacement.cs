/*
 * Free power-up placement with a fixed reward of one and no view limit; its enabled flag still
 * comes from "powerup.ad.reward.enabled" in server config. Completion and close raise the claim or
 * cancel events that RewardAdsManager's free power-up flow waits for.
 */
using com.pellano.slingo;
using com.pellano.slingo.events;
using com.pellano.slingo.utils;

public class FreePUPRewardAdPlacement : BaseRewardAdPlacement
{
    public FreePUPRewardAdPlacement (ServerConfig config, RewardAdPlacementType placementType, string biAdType, string biRewardType) :
        base (config, placementType, biAdType, biRewardType)
    {
        this.prefix = "powerup.ad.reward";
    }

    protected override int amountRewarded
    {
        get { return 1; }
    }

    public override bool IsLimitReached()
    {
        // Always false, so IsRewardVideoAvailable depends only on the agent having a video.
        return false;
    }

    public override void SetRewardAdViewComplete()
    {
        this.AddCount();
        base.SetRewardAdViewComplete();
        EventDispatcher.TriggerEvent(new RewardClaimEvent());
    }

    public override void SetRewardAdClosed()
    {
        if (!this.isVideoWatched)
        {
            EventDispatcher.TriggerEvent(new RewardClaimCanceledEvent());
        }
        base.SetRewardAdClosed();
    }
}
