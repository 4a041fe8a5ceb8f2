/*
 * Builds a game from an integer type code, where 1 gives the classic game, 2 the cascade game, and
 * any other value falls back to classic.
 */
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game.classic;

namespace com.pellano.slingo.engine.game
{
	public static class SlingoGameFactory
	{
		public static SlingoGame Create(int type, GameData data)
		{
			switch (type)
			{
			case 1:
				return new SlingoGameClassic(data);
			
			case 2:
				return new SlingoGameCascade(data);
			}

			return new SlingoGameClassic(data);
		}

		public static SlingoGame CreateBonus(SlingoGame game)
		{
			SlingoGame bonusGame = null;
			
			if (game is SlingoGameClassic)
			{
                bonusGame = new SlingoGameClassicBonus(game.gameData);
			}
			
			// Stays null for any game that is not classic, so callers must check the result before
			// using it.
			return bonusGame;
		}
    }
}
