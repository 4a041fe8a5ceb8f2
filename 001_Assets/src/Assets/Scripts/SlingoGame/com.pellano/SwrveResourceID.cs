/*
 * Resource identifier constants for the map chicken, the final-spins rewarded video and gate
 * unlocking.
 */
namespace Assets.Scripts.SlingoGame.com.pellano.splittesting {
	public class SwrveResourceID
	{
		public const string MAP_CHICKEN = "map_chicken";
		public const string FINAL_SPINS_REWARDED_VIDEO = "final_spins_rewarded_video";
		public const string RINGO_GATE_UNLOCKING = "ringo_gate_unlocking";
	}
}
