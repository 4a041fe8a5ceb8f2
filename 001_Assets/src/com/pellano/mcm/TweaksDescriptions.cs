/*
 * Registers a description and a type label for each developer tweak key with the Tweaks class, all
 * in one static Setup call. Keys are passed as literal strings, so each one must match, character
 * for character, the key the tweak is known by. The keys held in TweakId appear near the end with
 * the same values. The type label is free text: besides single types such as String, Float or
 * Boolean, it can join two modes with a slash.
 */
using UnityEngine;

using TelmeVan.Development.MCM;

namespace com.pellano.mcm
{
    /// <summary>
    /// Holds only the static Setup method, and the private constructor keeps it from being
    /// instantiated.
    /// </summary>
    public class TweaksDescriptions
    {
        private TweaksDescriptions()
        {
        }

        public static void Setup()
        {
            // Several descriptions note '(Requires reboot)'. That note exists only in the text
            // passed here, and nothing in this call enforces it.
            Tweaks.AddTweakDescription("resolution", "String", "Choose between HD or Retina for asset selection. (Requires reboot)");
            Tweaks.AddTweakDescription("gameServer", "String", "Override the game server url e.g. 'https://dev1-slingo-app.studio.example/'. (Requires reboot)");
            Tweaks.AddTweakDescription("clientVersion", "String", "Changes the client version.");
            Tweaks.AddTweakDescription("cdnHost", "String", "Sets the CDN url.");

            Tweaks.AddTweakDescription("fbAppId", "String", "Override the Facebook ID (Requires reboot).");

            Tweaks.AddTweakDescription("adMobTestDeviceId", "String", "Set your device ID to test AdMob.");
            Tweaks.AddTweakDescription("adMobAdId", "String", "Set the admob id for level end dialog.");

            Tweaks.AddTweakDescription("dauUp2DayRetention", "Float", "Sets the number of days before triggering 2 day retention DauUp event.");
            Tweaks.AddTweakDescription("showAdMobResponse", "Boolean", "Boolean. If enabled it will simulate the server true/false response to NetworkWrapper.GetAdStatus()");

            // Most entries labelled Trigger also prefix their text with '[Trigger]', but not all
            // do (CleanAssetBundleCache, downloadTimeoutMS, the mystery box entries). The label
            // argument is the consistent marker.
            Tweaks.AddTweakDescription("showAd", "Trigger", "[Trigger] Shows an ad.");

            Tweaks.AddTweakDescription("memHogMB", "Trigger", "[Trigger] Consume memory specified in MB.");
            Tweaks.AddTweakDescription("simulateMemoryWarning", "Trigger", "[Trigger] Simulates memory warning.");

            // Long descriptions are split with + across lines, and since the pieces are constants
            // they are joined into one string at compile time.
            Tweaks.AddTweakDescription("CleanAssetBundleCache", "Trigger",
                "Deletes all downloaded asset bundles. " +
                "Doing this will cause the game to go through the first-install loading sequence (or something like it).");
            Tweaks.AddTweakDescription("simulateAdSettingsRequest", "Trigger", "[Trigger] Simulate ad setting request.");
            Tweaks.AddTweakDescription("autoQa", "Trigger", "[Trigger] Enable/disables auto-qa.");

            // Combined labels such as Trigger/Integer mark keys that hold a value and can also be
            // fired. Here the stored value fakes the offline status, and the trigger sends the
            // connection change.
            Tweaks.AddTweakDescription("fakeNetworkOffline", "Trigger/Integer", "[Trigger] Enable to fake the offline status. Use trigger to send connection change.");
            Tweaks.AddTweakDescription("forceTrackPurchaseFail", "Boolean", "Track purchase will be failed.");
            Tweaks.AddTweakDescription("setHeartTimer", "Trigger", "[Trigger] Changes the number of seconds remaining on the heart timer.");
            Tweaks.AddTweakDescription("heartFillIntervalMS", "Long", "Changes the heart timer interval.");

            Tweaks.AddTweakDescription("useRealTimeSinceStartup", "Boolean", "Uses Unity's realTimeSinceStartup() as a monotonic clock source.");

            Tweaks.AddTweakDescription("fetchPlayerData", "Trigger", "[Trigger] Trigger the player-data network call.");

            // Units differ between these two keys: wwwTimeout is described in seconds, while
            // downloadTimeoutMS carries an MS suffix.
            Tweaks.AddTweakDescription("wwwTimeout", "Integer", "WWW timeout in seconds.");
            Tweaks.AddTweakDescription("downloadTimeoutMS", "Trigger", "Sets the downloader timeout for asset bundles.");

            // Keys are not all camelCase. Dotted names such as Animation.Timeout,
            // serverconfig.cadence.secs and mobile.tls.webrequest.enabled, and the snake_case
            // connection_checker_timeout_secs, are passed verbatim, so their exact form has to be
            // kept.
            Tweaks.AddTweakDescription("Animation.Timeout", "Float", "Number of seconds to wait for an animation before throwing a timeout exception.");

            // Each of these four Boolean switches is described as turning one third-party
            // integration off when false.
            Tweaks.AddTweakDescription("swrveEnabled", "Boolean", "If false, Swrve will not be initialized.");
            Tweaks.AddTweakDescription("apptentiveEnabled", "Boolean", "If false, AppTentive will not trigger events.");
            Tweaks.AddTweakDescription("pellaNoAnalyticsEnabled", "Boolean", "If false, PellaNo Analytics will not trigger events.");
            Tweaks.AddTweakDescription("adjustEnabled", "Boolean", "If false, Adjust SDK will not be initialized.");

            Tweaks.AddTweakDescription("numDownloaderThreads", "Integer", "Sets the number of downloader threads (Requires reboot).");
            Tweaks.AddTweakDescription("forceDownloadAssetBundles", "Boolean", "Forces asset bundles to be downloaded instead of being retrieved from cache.");

            Tweaks.AddTweakDescription("showAppTentitveFeedbackDialog", "Trigger", "Displays the Apptentive feedback dialog.");

            Tweaks.AddTweakDescription("playMysteryBoxCoins", "Trigger", "Play the mystery box animation with a coin reward (classic mode only)");
            Tweaks.AddTweakDescription("playMysteryBoxSpinners", "Trigger", "Play the mystery box animation with a spinner reward (classic mode only)");

            Tweaks.AddTweakDescription("connection_checker_timeout_secs", "Float", "Timeout for connection checker in seconds.");

            Tweaks.AddTweakDescription("triggerDeepLink", "Trigger/String", "Triggers a fake deeplink event with URL as the value.");
            Tweaks.AddTweakDescription("showNewPup", "Boolean", "Shows the new pup dialog regardless of player stat.");
            Tweaks.AddTweakDescription("serverconfig.cadence.secs", "Integer", "Sets the minimum in secs before the next server config is fetched.");
            Tweaks.AddTweakDescription("blockResumeRequests", "Boolean", "Blocks resume requests, forces networks operations to be all online.");
            Tweaks.AddTweakDescription("rewardAdsEnabled", "Boolean", "If false, then reward ads will not be displayed.");
            Tweaks.AddTweakDescription("rewardAdsLimitReached", "Boolean", "True, if the number of reward ads have been reached. False for unlimited testing.");

            Tweaks.AddTweakDescription("showTitleScreen", "Boolean", "Shows the titlescreen on boot up instead of automatically loading in. (Requires reboot).");

            Tweaks.AddTweakDescription("mapAdsEnabled", "Boolean", "If false, then map ads will not be created/preloaded/displayed");

            Tweaks.AddTweakDescription("showFinalSpinsRewardedVideo", "Trigger", "Shows a rewarded video if applicable during final spins");

            // Its value is a build version that becomes a path segment of the asset bundle
            // download URL, as the example in the text shows. The same key is
            // TweakId.ASSET_BUNDLE_VERSION.
            Tweaks.AddTweakDescription("assetBundleVersion", "String",
                "Indicates the build version used by asset bundles. For example, using '1.44.0.2273' will " +
                "download asset bundles from 'http://master.content.studio.example/slingo-adventure-mobile/android/1.44.0.2273/'");
            Tweaks.AddTweakDescription("showRewardVideoButton", "Trigger/Boolean", "Shows or hides the reward video button at will.");

            // suppressAudioClip through showAppTentiveEngage share their keys with TweakId
            // constants, so a renamed key must change in both files.
            Tweaks.AddTweakDescription("suppressAudioClip", "String", "Suppresses the specified audio clip.");
            Tweaks.AddTweakDescription("playSound", "String/Trigger", "Plays specified audio clip.");
            // playWowMoment accepts a name, or an integer that the text says maps to
            // WildAnimationType values.
            Tweaks.AddTweakDescription("playWowMoment", "String/Trigger", "Plays specified wow moment. Integers are mapped to WildAnimationType enum");
            Tweaks.AddTweakDescription("showAppTentiveEngage", "String/Trigger", "Triggers the AppTentive Engage popup");

            Tweaks.AddTweakDescription("mobile.tls.webrequest.enabled", "Boolean", "Enables TLS WebRequest calls.");

            Tweaks.AddTweakDescription("stallNetworkInitializeForSecs", "Float", "Stalls the network initialize phase for # of seconds.");

            Tweaks.AddTweakDescription("inboxPollInterval", "Float", "Number of seconds between poll interval.");

            Tweaks.AddTweakDescription("rewardVideosNotAvailable", "Boolean", "Sets reward videos available to false.");

            // Per its description, disabling the sequence id sends -1 in its place in network
            // calls.
            Tweaks.AddTweakDescription("disableSequenceId", "Boolean", "Disables the sequence id in network calls (sends -1).");

            Tweaks.AddTweakDescription("supersonicAppId", "String", "Overrides the supersonic app id.");

            Tweaks.AddTweakDescription("facebookTestHash", "String", "Facebook hash for testing ads.");

            Tweaks.AddTweakDescription("blockRequestQueue", "Boolean", "Blocks the request queue.");
            Tweaks.AddTweakDescription("enableExperimentalServerQueue", "Boolean", "Enables Sound's experiment request queue.");

            // The last registration, labelled Integer, pairs with TweakId.CHARS_CHALLENGE_SCORE.
            Tweaks.AddTweakDescription("charsChallengeScore", "Integer", "The score to report for chars challenge to the server.");
        }
    }
}
