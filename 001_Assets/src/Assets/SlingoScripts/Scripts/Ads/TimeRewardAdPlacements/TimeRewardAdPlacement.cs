/*
 * Tracks how many rewarded ads the current player has watched within a rolling time window, and
 * when the next ad becomes available. The view count and the first view's timestamp are kept in
 * player stats, read through DataManager. The window length comes from the server config's
 * timescale key. IsLimitReached and GetCount first clear the count if the window has elapsed, then
 * defer to the base class. Completing a view stamps the window start if the count was zero,
 * increments the count and pushes the claim-reward dialog.
 */
using UnityEngine;
using System;
using com.pellano.slingo.utils;

public class TimeRewardAdPlacement : BaseRewardAdPlacement, ITimeRewardAdPlacement
{
    private DataManager dataManager;

    public TimeRewardAdPlacement(com.pellano.slingo.ServerConfig config, RewardAdPlacementType placementType, string biAdType, string biRewardType)
        : base(config, placementType, biAdType, biRewardType)
    {
        // Prefix for this placement's server config keys; timerInterval reads prefix +
        // ".timescale".
        prefix = string.Format("ad.reward.{0}", SystemUtils.GetPlatformString());

        dataManager = DataManager.Instance;
    }

    protected long firstAdViewTimestampMS
    {
        get
        {
            try
            {
                com.pellano.slingo.player.Player player = dataManager.GetCurrentPlayer();
                // Any failure to fetch the player or convert the stat is swallowed and the getter
                // yields 0, which later makes the window look expired.
                return Convert.ToInt64(player.GetStat(com.pellano.slingo.data.PlayerStatCodes.REWARD_AD_START_TIMESTAMP));
            }
            catch (Exception e)
            {
            }

            return 0;
        }
        set
        {
            try
            {
                com.pellano.slingo.player.Player player = dataManager.GetCurrentPlayer();
                player.SetStat(com.pellano.slingo.data.PlayerStatCodes.REWARD_AD_START_TIMESTAMP, value.ToString());
            }
            catch (Exception e)
            {
            }
        }
    }

    protected override uint count
    {
        get
        {
            try
            {
                com.pellano.slingo.player.Player player = dataManager.GetCurrentPlayer();
                return Convert.ToUInt32(player.GetStat(com.pellano.slingo.data.PlayerStatCodes.REWARD_AD_COUNT));
            }
            catch (Exception e)
            {
            }

            return 0;
        }
        set
        {
            try
            {
                com.pellano.slingo.player.Player player = dataManager.GetCurrentPlayer();
                player.SetStat(com.pellano.slingo.data.PlayerStatCodes.REWARD_AD_COUNT, value.ToString());
            }
            catch (Exception e)
            {
            }
        }
    }

    protected uint timerInterval
    {
        get
        {
            string time_scale_name = string.Empty;
            if (serverConfig.ContainsKey(prefix + ".timescale"))
            {
                time_scale_name = serverConfig[prefix + ".timescale"].ToString().ToLower();
            }

            // Matching is case-insensitive because of ToLower. A missing key or an unknown name
            // falls back to one hour, in milliseconds like the stored timestamp.
            switch (time_scale_name)
            {
                case "minute":
                    return 60000; // 60 seconds
                case "day":
                    return 86400000; // 24hours
                case "hour":
                    return 3600000;  // 1hour
                default:
                    return 3600000; // 1hour
            }
        }
    }
    public DateTime GetDateTimeOfNextAvailbleAd()
    {
        if (!IsLimitReached())
            return DateTime.Now;

        // Adds the interval to the window start, then converts milliseconds to seconds: a start of
        // 5,000,000 ms with an hourly interval gives 8,600,000 ms, passed as 8,600 s.
        return TimeUtils.ConvertTimeStampToDateTimeLocal((firstAdViewTimestampMS + timerInterval) / 1000);
    }

    public override bool IsLimitReached()
    {
        ResetCountIfIntervalTimeout();
        return base.IsLimitReached();
    }

    public override uint GetCount()
    {
        ResetCountIfIntervalTimeout();
        return base.GetCount();
    }

    public override void SetRewardAdViewComplete()
    {
        if(GetCount() == 0)
            firstAdViewTimestampMS = TimeUtils.PredictedRealTimeSecs() * 1000;
        AddCount();
        base.SetRewardAdViewComplete();
        GameObject timeRewardDialog = PopupManager.Instance.RequestPushDialog(DialogType.CLAIM_REWARD);

        ClaimRewardDialogController timeRewardDialogController = timeRewardDialog.GetComponent<ClaimRewardDialogController>();

        var param = new System.Collections.Generic.Dictionary<string, object> {
                {"placementType", ClaimAdPlacementType.COIN_STORE}, 
                {"COINS", amountRewarded + DataManager.Instance.GetCurrentPlayer().Coins}
            };

        timeRewardDialogController.ConfigureForTimeRewardAd(param, LocationId);       
    }

    public override void SetRewardAdClosed()
    {
        base.SetRewardAdClosed();
    }

    private long GetTimeStampDeltaInMilliseconds(long timeStamp)
    {
        long now = TimeUtils.PredictedRealTimeSecs() * 1000;
        // A stored time in the future is cleared to 0, and the full current time is returned as
        // the delta. That is larger than any interval, so the count resets.
        if (timeStamp > now)
        {
           firstAdViewTimestampMS = 0;
           return now;
        }
        return now - timeStamp;
    }

    private void ResetCountIfIntervalTimeout()
    {
        long deltaInMsSec = GetTimeStampDeltaInMilliseconds(firstAdViewTimestampMS);
        // With an hourly window, a first view at 10,000,000 ms checked at 13,600,001 ms gives a
        // delta of 3,600,001, which is over 3,600,000, so the count drops to 0. The timestamp
        // stays until the next completed view overwrites it.
        if (deltaInMsSec > timerInterval)
        {
            // Writing only when the count is nonzero avoids a stat write on every check.
            if (count != 0)
                count = 0;
        }
    }
}
