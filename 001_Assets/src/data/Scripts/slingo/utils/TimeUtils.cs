using System;
using System.Globalization;

/// <summary>
/// Time as the game reckons it: the device's UTC clock.
/// </summary>
public class TimeUtils
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>How far the server's clock is ahead of the device's, in seconds (kept by NetworkWrapper from serverTimeMS).</summary>
    public static long ServerOffsetSecs;

    public static long PredictedRealTimeSecs()
    {
        return (long)(DateTime.UtcNow - Epoch).TotalSeconds + ServerOffsetSecs;
    }

    public static int UnixTimeStamp()
    {
        return (int)PredictedRealTimeSecs();
    }

    public static DateTime PredictedRealDateTime()
    {
        return Epoch.AddSeconds(PredictedRealTimeSecs());
    }

    /// <summary>Facebook's times, e.g. "2016-03-01T12:34:56+0000", as UTC.</summary>
    public static DateTime ParseFacebookTime(string time)
    {
        if (time.Length > 5 && (time[time.Length - 5] == '+' || time[time.Length - 5] == '-'))
            time = time.Insert(time.Length - 2, ":");
        return DateTime.ParseExact(time, "yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
    }

    public static DateTime ConvertTimeStampToDateTimeLocal(long timeStampSecs)
    {
        return Epoch.AddSeconds(timeStampSecs).ToLocalTime();
    }
}
