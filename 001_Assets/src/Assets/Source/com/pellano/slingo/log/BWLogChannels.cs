/*
 * Names the channels a BWLogger call can write to, each a string constant taken from LogChannel,
 * so a message sent under either name reaches the same channel.
 */
using Assets.Scripts.SlingoGame.com.pellano.constants;

namespace com.pellano.slingo.log
{
    /// <summary>
    /// The log channels BWLogger writes to; the same values as LogChannel.
    /// </summary>
    public class BWLogChannels
    {
        public const string CHANNEL_INFO          = LogChannel.INFO;
        public const string CHANNEL_WARNING       = LogChannel.WARNING;
        public const string CHANNEL_ERROR         = LogChannel.ERROR;
        public const string CHANNEL_AUDIO         = LogChannel.AUDIO;
        public const string CHANNEL_AB_TEST       = LogChannel.AB_TESTING;
        /// <summary>
        /// The one channel given its own literal rather than a LogChannel value, so it lines up
        /// with no LogChannel constant unless one holds the same text.
        /// </summary>
        public const string CHANNEL_FTUE          = "FTUE";
        public const string CHANNEL_DEV_KNOBS     = LogChannel.MOBILE_CONFIG_MANAGER;
        public const string CHANNEL_GHA_INTERFACE = LogChannel.ANALYTICS;
        public const string CHANNEL_ADS           = LogChannel.ADVERTISING;
        public const string CHANNEL_CURRENCY      = LogChannel.CURRENCY;
        public const string CHANNEL_CONFIG        = LogChannel.CONFIGURATION;
    }
}
