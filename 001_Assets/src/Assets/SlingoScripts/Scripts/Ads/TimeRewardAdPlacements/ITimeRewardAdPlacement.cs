using System;

/// A reward-video placement limited to a number of views per time interval.
public interface ITimeRewardAdPlacement : IRewardAdPlacement
{
	/// <summary>
	/// Gives the DateTime at which the next view becomes available.
	/// </summary>
	DateTime GetDateTimeOfNextAvailbleAd();
}
