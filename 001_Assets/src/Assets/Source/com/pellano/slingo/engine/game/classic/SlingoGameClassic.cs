using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.engine.game.classic
{
	/**
	 * The classic game: a classic matrix (matrix type 1, the default) and the level's reel set,
	 * with the gold reels for the final spins bought with gold.
	 */
	public class SlingoGameClassic : SlingoGame
	{
		public SlingoGameClassic(GameData g) : base(g)
		{
			SetupGame();
		}

		public override SlingoGameType GetGameType()
		{
			return SlingoGameType.CLASSIC;
		}

		override protected void initializeMatrix()
		{
			matrix = new MatrixClassic(gameData.LevelId, gameData.matrix);
		}

		override protected void initializeReels()
		{
			int numCols = gameData.matrix.numCols;
			ReelSet goldReelSet = gameData.LevelData.goldReels;
			reels = new Reel[numCols];
			goldReels = new Reel[numCols];

			for (int i = 0; i < numCols; i++)
			{
				reels[i] = new Reel(gameData.reelSet.reels[i]);
				goldReels[i] = i < goldReelSet.reels.Count ? new Reel(goldReelSet.reels[i]) : reels[i];
			}
		}
	}
}
