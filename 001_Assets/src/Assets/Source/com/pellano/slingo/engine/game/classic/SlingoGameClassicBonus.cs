/*
 * Runs the single-play bonus round built on a classic level. Construction builds the classic
 * matrix, then one reel per matrix column from the bonus reel set, and each spin draws from those
 * reels. Only spins that are not respins go into the game data's history. Daubing a cell scores
 * the base daub points only when the matrix reports a completed line. That result type then
 * decides which score bonuses apply when the points are added.
 */
using com.pellano.slingo.log;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;
using SecureUnityPlayerPrefs = UnityEngine.PlayerPrefs;
using SlingoRngNamespace = RandomProvider;

namespace com.pellano.slingo.engine.game.classic
{
	/**
	 * The classic bonus game is a single-play game that is based
	 * on the classic level.
	 * 
	 * There is only one reel set for the classic bonus game.
	 */
	public class SlingoGameClassicBonus : SlingoGame
	{
		protected bool lastSpinContainedDevil;
		protected int totalMiniGames;

		public SlingoGameClassicBonus(GameData g) : base(g)
		{
			setup();
		}

		protected void setup()
		{
			initializeMatrix();
			initializeReels();
		}
		
		public override SlingoGameType GetGameType()
		{
			return SlingoGameType.CLASSIC_BONUS;
		}

		// Spin the reels
		public override SpinResultData Spin(bool isRespin)
		{
			SpinResultData result = SpinReels();

			if (!isRespin)
			{
				// Only add results to the history 
				gameData.addSpinResult(result);
			}
			return result;
		}

		public override int GetPointsForReelSymbol(SymbolData symbol)
		{
			switch (symbol.symbolType)
			{
				case SymbolType.SYM_COINS:
					return gameData.Scores.CoinCollect;

				case SymbolType.SYM_FREE_SPIN:
					return gameData.Scores.FreeSpinCollect;

				default:
					break;
			}

			// Any symbol other than coins and free spins is worth nothing.
			return 0;
		}

		public override DaubResult daubCell(Cell c, SymbolData symbolUsed, Powerup powerupUsed)
		{
			DaubResult res = new DaubResult();
			int points = 0;

			// daub the cell
			bool lineCompleted = matrix.daubCell(c);
			// A daub that does not complete a line leaves ResultType at its default and scores 0
			// points.
			if (lineCompleted)
			{
				res.ResultType = DaubResultType.DAUB_NORMAL;
				points = gameData.Scores.DaubPoints;

				string msg = points + " base daub";
				BWLogger.Info(msg);
			}

			res.PointsForDaub = points;

			return res;
		}
		
		public override void AddDaubResultScore(DaubResult res)
		{
			bool linesSubdaubed = res.ResultType == DaubResultType.DAUB_NORMAL;
			// Both flags come from the same test, so a normal daub always switches them on
			// together.
			bool linesComboed = res.ResultType == DaubResultType.DAUB_NORMAL;
			int newScore = gameData.AddScore(res.PointsForDaub, linesSubdaubed, linesComboed);
			// BonusPoints is what AddScore returned minus the daub points: a 50-point daub that
			// returns 80 records 30.
			res.BonusPoints = newScore - res.PointsForDaub;
		}

		override protected void initializeMatrix()
		{
			matrix = new MatrixClassic(gameData.LevelId, gameData.matrix);
		}

		override protected void initializeReels()
		{
			int numCols = gameData.matrix.numCols;
			reels = new Reel[numCols];

			// There is one reel per matrix column, so bonusReelSet.reels needs at least numCols
			// entries or the lookup throws.
			for (int i=0; i<numCols; i++)
			{
				reels[i] = new Reel(gameData.bonusReelSet.reels[i]);
			}
		}
		
		/// <summary>
		/// Builds a coin symbol that carries the game's default coin value.
		/// </summary>
		private SymbolData GetReelReplacementCoin()
		{
			int value = gameData.GetGameDefaultSymbolValue(SymbolType.SYM_COINS);

			return new SymbolData(SymbolType.SYM_COINS, value);
		}
	}
}
