/*
 * Fixed costs and spinner counts for two final-spins offers, plus the spinners granted in extra
 * play.
 */
namespace com.pellano.constants {
	class ShamefulConstants {

		public const int FINAL_SPINS_A_COST = 5;
		public const int FINAL_SPINS_A_SPINNERS = 4;

		public const int FINAL_SPINS_B_COST = 10;
		public const int FINAL_SPINS_B_SPINNERS = 10;

		public const int NUM_SPINNERS_IN_EXTRA_PLAY = 4;
	}
}
