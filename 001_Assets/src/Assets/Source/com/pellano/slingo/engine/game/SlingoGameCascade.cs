using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game.classic;

namespace com.pellano.slingo.engine.game
{
	/**
	 * The cascade game (matrix type 2): the cells of every pattern a daub completes are
	 * turned into fresh, undaubed numbers of their column, so the card keeps filling up again.
	 */
	public class SlingoGameCascade : SlingoGameClassic
	{
		public SlingoGameCascade(GameData g) : base(g)
		{
		}

		// The cells the last daub turned into new numbers (the view cascades them).
		public List<Cell> ConvertedCells { get; protected set; }

		public override SlingoGameType GetGameType()
		{
			return SlingoGameType.CASCADE;
		}

		override protected void initializeMatrix()
		{
			matrix = new MatrixCascade(gameData.LevelId, gameData.matrix);
		}

		public override DaubResult daubCell(Cell c, SymbolData symbolUsed, Powerup powerupUsed)
		{
			int numPatternsBefore = matrix.getNumPatternsCompleted();
			DaubResult res = base.daubCell(c, symbolUsed, powerupUsed);

			ConvertedCells = new List<Cell>();
			List<MatrixPattern> completed = matrix.getCompletedPatterns();
			for (int i = numPatternsBefore; i < completed.Count; i++)
			{
				foreach (CellCoordinate coordinate in completed[i].patternData.cellCoordinates)
				{
					Cell cell = matrix.matrixData.cellSet.getCell(coordinate.x, coordinate.y);
					if (!ConvertedCells.Contains(cell))
					{
						matrix.convertToRandomUnusedCell(ref cell);
						ConvertedCells.Add(cell);
					}
				}
			}

			// the converted patterns are open again
			for (int i = numPatternsBefore; i < completed.Count; i++)
			{
				completed[i].checkComplete(matrix.matrixData.cellSet);
			}
			return res;
		}
	}
}
