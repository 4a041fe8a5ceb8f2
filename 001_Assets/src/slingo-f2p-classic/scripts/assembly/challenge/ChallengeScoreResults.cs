/*
 * Holds a challenge's score and the coins, spinners, hearts and ringos earned.
 */
namespace com.pellano.challenge {
	public class ChallengeScoreResults {

		public long Score;
		public long CoinsEarned;
		public long SpinnersEarned;
		public long HeartsEarned;
		public long RingosEarned;

	}
}
