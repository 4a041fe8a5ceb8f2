using System;

/// One reward-video placement (coin store, last spins, free powerup) as RewardAdsManager drives it.
public interface IRewardAdPlacement
{
	String LocationId { get; set; }

	bool AreRewardAdsEnabled();
	void ResetCount();
	bool IsLimitReached();
	void Reset();
	void SetRewardAdViewComplete();
	void SetRewardAdClosed();
	bool IsWatched();
	String GetBIAdType();
	String GetBIRewardType();
	int GetAmountRewarded();
}
