namespace com.pellano.slingo.engine.game
{
    using System.Collections.Generic;
    using System;
    using com.pellano.slingo.data;
    using System.Linq;

    /// <summary>
    /// Each column draws from its own pool of 15 numbers. The values not on the board stay in
    /// unusedColumnSymbolsList for later swaps.
    /// </summary>
    public class MatrixCascade : MatrixClassic
    {
        private const int NUMBERS_PER_COLUMN = 15;
        /// <summary>
        /// Field initializers run before the base constructor, which calls initializeCells, so this
        /// list exists when it is filled.
        /// </summary>
        private List<List<int>> unusedColumnSymbolsList = new List<List<int>>();

        public MatrixCascade(string levelId, MatrixData data) : base(levelId, data)
        {
        }

        /// <summary>
        /// Initialize the symbol list for cascade.
        /// </summary>
        private void InitializeUnusedSymbols (MatrixData data)
        {
            // clear out the list.
            ClearUnusedList ();
            
            // based on the design specifications, we can replace each number in the order of 1-15 for the first column, 16-30 for the second, etc...
            for (int colIndex = 0; colIndex < data.numCols; colIndex++)
            {
                // Column c holds 15c+1 to 15c+15. For example, column 1 holds 16 to 30.
                int startValue = NUMBERS_PER_COLUMN * colIndex + 1;
                int endValue = startValue + NUMBERS_PER_COLUMN;

                List<int> symbols = new List<int> ();
                for (int value = startValue; value < endValue; value++)
                {
                    symbols.Add (value);
                }

                unusedColumnSymbolsList.Add (symbols);
            }            
        }

        public override MatrixType GetMatrixType()
        {
            return MatrixType.CASCADE;
        }

        public override void UpdateCompletedPatterns()
        {
            MatrixPatternSet set = matrixData.patternSet;
            // No pattern can be complete with fewer daubs than the smallest pattern size, so the
            // scan is skipped until then.
            if (this.daubedCellCount >= set.smallestPatternSize)
            {
                List<MatrixPattern> patterns = set.getPatterns();
                foreach (MatrixPattern p in patterns)
                {
                    if (p.isComplete()) continue;
                    bool complete = p.checkComplete(matrixData.cellSet);
                    if (complete)
                    {
                        completedPatterns.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// A cascade matrix will swap a symbol with another based on column.
        /// </summary>
        public override void convertToRandomUnusedCell(ref Cell cell)
        {
            System.Random rand = RandomProvider.GetThreadRandom();

            // the cell's symbol should be changed to a random, unused symbol
            int column = cell.coordinates.x;
            // find random unused symbol
            int randomIndex = rand.Next(unusedColumnSymbolsList[column].Count);
            // The new value is drawn before the old one goes back into the pool, so a cell never
            // gets its own symbol back. The pool keeps its size.
            int nextValidValue = unusedColumnSymbolsList[column][randomIndex];
            // remove selected symbol from list of unused symbols
            unusedColumnSymbolsList[column].RemoveAt(randomIndex);
            // add the cell's previous symbol to list of unused symbols
            unusedColumnSymbolsList[column].Add(cell.symbol.getSymbolData().symbolValue);

            MatrixSymbol replacementSymbol = new MatrixSymbol(new SymbolData(SymbolType.SYM_NUMBER, nextValidValue));
            cell.symbol = replacementSymbol;
            // Undaubing also lowers the count so isComplete stays in step. completedPatterns is
            // not revisited.
            if (cell.IsDaubed) { cell.Undaub(); daubedCellCount--; }
        }

        protected override void initializeCells()
        {
            // create an array of symbols to fill the grid.
            CellSet cells = new CellSet(matrixData.numCols, matrixData.numRows);

            // loop through and build a random grid.
            System.Random rand = RandomProvider.GetThreadRandom();

            InitializeUnusedSymbols (this.matrixData);

            for (int i = 0; i < matrixData.numCols; i++)
            {
                for (int j = 0; j < matrixData.numRows; j++)
                {
                    Cell c = new Cell(i, j);

                    // Values are drawn without replacement, so a column never repeats a number.
                    // numRows must not exceed 15 or the pool runs dry.
                    int index = rand.Next(unusedColumnSymbolsList[i].Count);
                    int replacementValue = unusedColumnSymbolsList[i][index];
                    unusedColumnSymbolsList[i].RemoveAt(index);

                    MatrixSymbol symbol = new MatrixSymbol(new SymbolData(SymbolType.SYM_NUMBER, replacementValue));
                    c.symbol = symbol;

                    cells.addCell(c);
                }
            }

            this.matrixData.cellSet = cells;
            initializeCellItems();
        }

        /// <summary>
        /// Clears the unused list.
        /// </summary>
        protected void ClearUnusedList()
        {
            foreach (List<int> list in this.unusedColumnSymbolsList)
            {
                // clear out each sublist in our list.
                list.Clear();
            }
            this.unusedColumnSymbolsList.Clear ();
        }
    }
}
