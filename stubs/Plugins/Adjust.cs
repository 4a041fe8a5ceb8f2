// Stand-in for the Adjust SDK (attribution and event tracking): it sends nothing and records what it is sent in
// Adjust.Sent, one line each ("start appToken Environment", "trackEvent eventToken"), for tests, and logs each ("[Adjust] ...").
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public class AdjustConfig
	{
		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}
		internal string appToken;
		internal AdjustEnvironment environment;
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
		internal string eventToken;
	}

	public static class Adjust
	{
		public static readonly List<string> Sent = new List<string>();

		public static void start(AdjustConfig adjustConfig) { Record("start " + adjustConfig.appToken + " " + adjustConfig.environment); }
		public static void trackEvent(AdjustEvent adjustEvent) { Record("trackEvent " + adjustEvent.eventToken); }

		static void Record(string line)
		{
			Sent.Add(line);
			UnityEngine.Debug.Log("[Adjust] " + line);
		}
	}
}
