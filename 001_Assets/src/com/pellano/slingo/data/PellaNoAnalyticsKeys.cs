/*
 * Holds the key strings for analytics settings: the section name, a game id, per-store app ids and
 * an API token.
 */
namespace com.pellano.slingo.data
{
    internal class GHAKeys {
		public const string PELLANO_ANALYTICS = "PellaNoAnalytics";
        public const string GAME_ID = "gameId";
		public const string ANDROID_APP_ID = "AndroidAppId";
		public const string AMAZON_APP_ID = "AmazonAppId";
		public const string IOS_APP_ID = "iOSAppId";
		public const string API_TOKEN = "APIToken";
    }
}
