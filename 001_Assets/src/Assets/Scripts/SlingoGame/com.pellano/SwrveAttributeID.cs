/*
 * Attribute name constants in the splittesting namespace. They cover the map chicken, server
 * configuration use, a feature switch, rewarded-video limits and spins per video, and a starting
 * level.
 */
namespace Assets.Scripts.SlingoGame.com.pellano.splittesting {
	public class SwrveAttributeID
	{
		public const string MAP_CHICKEN = "show_chicken";
		public const string USE_GAME_SERVER_CONFIGURATION = "useGameServerConfiguration";
		public const string FEATURE_ENABLED = "featureEnabled";
		public const string MAX_REWARDED_VIDEOS_PER_LEVEL = "maxVideosPerLevel";
		public const string SPINS_AWARDED_PER_REWARDED_VIDEO = "spinsAwardedPerVideo";
		public const string STARTING_LEVEL = "startingLevel";
	}
}
