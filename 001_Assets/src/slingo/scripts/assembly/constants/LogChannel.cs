namespace Assets.Scripts.SlingoGame.com.pellano.constants
{
	/// <summary>
	/// This class wraps a string value used to specify a log channel to PrintLog.
	/// </summary>
	class LogChannel
	{
		/// <summary>
		/// These are const strings, so other assemblies compile the values in. Changing one means
		/// rebuilding those callers, or they keep logging under the old channel text.
		/// </summary>
		public const string ALL				    = "All";
		public const string INFO				= "Info";
		public const string WARNING			    = "Warning";
		public const string ERROR				= "Error";
		public const string AUDIO				= "AUD";
		public const string AB_TESTING			= "A/B";
		public const string STATE_MACHINE		= "STM";
		public const string DEVILKINS			= "DVK";
		public const string ANALYTICS			= "GHA";
		public const string ADVERTISING			= "ADS";
		public const string MOBILE_CONFIG_MANAGER = "MCM";
		public const string CURRENCY	        = "CUR";
		public const string CONFIGURATION		= "CFG";
		public const string AUTOMATION = "ATM";
	}
}
