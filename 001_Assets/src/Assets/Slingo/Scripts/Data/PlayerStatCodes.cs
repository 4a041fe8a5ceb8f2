namespace com.pellano.slingo.data {
	/// <summary>
	/// These strings are compared as keys, so editing a value makes code read and write a different
	/// entry.
	/// </summary>
	class PlayerStatCodes
	{
		// Exists for legacy reasons as the comparison is happening somewhere in code where we don't have the canvas/classic instance differentiator.
		// You will have to use at least of of the two.
		public static readonly string FIRST_PURCHASE = "fu.npp";
		public static readonly string FIRST_PURCHASE_CANVAS = "purchased";

		public static readonly string TUTORIAL_MAP = "MapFUXState";
		public static readonly string TUTORIAL_GAME = "FUX";

		public static readonly string REMOVE_ADS_FOR_LIFE = "ad.remove.life";
		public static readonly string TWO_DAY_RETENTION_PASSED = "two.day";
		public static readonly string GATE_REACHED_TIMESTAMP = "gt.rchd.ms";

		// Rewarded Ad data
		public static readonly string REWARD_AD_COUNT = "ra.count";
		public static readonly string REWARD_AD_START_TIMESTAMP = "ra.timestamp";

		// Daily Reward Box data
		public static readonly string LAST_DAILY_RESET = "dr.lt";
		public static readonly string LAST_CONSECUTIVE_DAY_ADJUSTMENT_TIME = "cd.lr";
		public static readonly string DAILY_REWARD_USED_TIMESTAMP = "drb.lct";
		public static readonly string DAILY_REWARD_SHOWN_TIMESTAMP = "DAILYREWARDTS";
		public static readonly string CONSECUTIVE_DAYS = "cd.cdp";
		public static readonly string CONSECUTIVE_DAYS_MAX = "CDAYSMAX";

		/////////////////////////////////////////////////////////////////////////
		// dialog
		/////////////////////////////////////////////////////////////////////////

		public const string NEW_PUP_DIALOG_GAME = "pup.npd.game";
		/// <summary>
		/// The const keys can be used as switch labels; the static readonly ones above cannot.
		/// </summary>
		public const string NEW_PUP_DIALOG_MAP = "pup.npd.map";

		public const string PUP_INTRO_UNLOCKS = "pup.intro.unlocks";
		public const string PUP_INGAME_UNLOCKS = "pup.ingame.unlocks";
		/// <summary>
		/// Format string: pass the map as argument {0}, e.g. map 3 gives "lvls.updated.m3".
		/// </summary>
		public const string LEVEL_CONFIGS_UPDATED_MAP = "lvls.updated.m{0}"; // 0 -- map

		public const string CHARS_CHALLENGE_LAST_CHALLENGE_PLAYED = "cc.lcp";

	};
}
