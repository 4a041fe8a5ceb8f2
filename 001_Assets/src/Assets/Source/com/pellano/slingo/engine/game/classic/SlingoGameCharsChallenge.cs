using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.engine.game.classic
{
	/**
	 * The game of a "chars" challenge: the classic rules on the challenge's level, never a tutorial.
	 * What the challenge changes (no heart cost, coins reported to the challenge) is done by its callers.
	 */
	public class SlingoGameCharsChallenge : SlingoGameClassic
	{
		public SlingoGameCharsChallenge(GameData g) : base(g)
		{
		}

		public override SlingoGameType GetGameType()
		{
			return SlingoGameType.CHARS_CHALLENGE;
		}

		override protected void initializeTutorial()
		{
			TutorialManager.Instance.ConstructTutorialData(null);
		}
	}
}
