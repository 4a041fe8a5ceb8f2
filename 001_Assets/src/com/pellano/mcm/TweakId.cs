/*
 * Holds string keys for tweaks as constants. Every value here is also registered with a
 * description in TweaksDescriptions, so a renamed key has to change in both places.
 */
using UnityEngine;

namespace com.pellano.mcm
{
    public class TweakId
    {
        public const string ASSET_BUNDLE_VERSION    = "assetBundleVersion";
        public const string SUPPRESS_AUDIO_CLIP     = "suppressAudioClip";
        public const string PLAY_SOUND              = "playSound";
        public const string PLAY_WOW_MOMENT         = "playWowMoment";
        public const string SHOW_APPTENTIVE_ENGAGE  = "showAppTentiveEngage";
        /// <summary>
        /// The value carries a ForSecs suffix that the constant name lacks, and the tweak is
        /// described as a Float count of seconds.
        /// </summary>
        public const string STALL_NETWORK_INITIALIZE = "stallNetworkInitializeForSecs";
        public const string INBOX_POLL_INTERVAL = "inboxPollInterval";
        public const string REWARD_VIDEOS_NOT_AVAILABLE = "rewardVideosNotAvailable";
        public const string DISABLE_SEQUENCE_ID = "disableSequenceId";
        public const string BLOCK_REQUEST_QUEUE = "blockRequestQueue";
        public const string SUPERSONIC_APP_ID = "supersonicAppId";
        public const string FACEBOOK_TEST_HASH = "facebookTestHash";
        public const string EXPERIMENTAL_REQUEST_SERVER_QUEUE = "enableExperimentalServerQueue";
        public const string CHARS_CHALLENGE_SCORE = "charsChallengeScore";
    }
}
