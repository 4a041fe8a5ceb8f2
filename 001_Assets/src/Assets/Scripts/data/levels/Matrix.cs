namespace com.pellano.slingo.engine.game
{
    using System;
    using System.Collections.Generic;
    using com.pellano.slingo.data;
    using com.pellano.slingo.data.cellItems;

    /// <summary>
    /// Base board: it owns the daub count and the list of completed patterns. Subclasses build the
    /// cells and decide when a pattern is complete.
    /// </summary>
    public abstract class Matrix
    {
        public abstract void UpdateCompletedPatterns();
        public abstract List<Cell> getUndaubedCellsBySymbol(SymbolData symbol, int columnIndex);
        public abstract MatrixType GetMatrixType();
        public abstract Cell GetRandomUndaubedCell(int columnIndex);
        public abstract void convertToRandomUnusedCell(ref Cell cell);
        protected abstract void initializeCells();

        public Matrix(string levelId, MatrixData data)
        {
            this.levelId = levelId;
            this.matrixData = data;
            this.completedPatterns = new List<MatrixPattern>();
            // This runs inside the base constructor, so subclass overrides run before the subclass
            // constructor body. Anything they need must already exist as a field initializer.
            initializeCells();            
        }

        protected string levelId;
        public MatrixData matrixData;
        /// <summary>
        /// Changes only when daubCell succeeds here or a subclass undaubs a cell. isComplete
        /// compares it against the cell total.
        /// </summary>
        protected int daubedCellCount;
        protected List<MatrixPattern> completedPatterns;
        protected int[,] cellPestScores;

        public bool daubCell(int x, int y)
        {
            Cell cell = matrixData.cellSet.getCell(x, y);
            return daubCell(cell);
        }

        /// <summary>
        /// Check if a cell has a blocker and we're hitting the blocker
        /// </summary>
        public int HitCellBlocker(Cell c)
        {            
            List<CellItem> blockers = c.GetActiveBlockers();
            if (blockers.Count > 0)
            {                
                foreach(CellItem item in blockers)
                {
                    CellItemBlocker cb = (CellItemBlocker)item;
                    // Only the first active blocker is hit on each call. Its value drops by one
                    // and the remainder is returned truncated to int, so 3 becomes 2. A cell with
                    // no active blocker returns -1.
                    cb.Value -= 1.0f;
                    return (int)cb.Value;
                }                                
            }
            return -1;
        }

        public bool HasActiveCellBlocker(Cell c)
        {
            List<CellItem> blockers = c.GetActiveBlockers();
            return blockers.Count > 0;                        
        }

        public bool daubCell(Cell c)
        {
            // Daubing a cell twice does nothing and returns false, so the count never includes a
            // cell twice.
            if (c.IsDaubed)
            {
                return false;
            }

            c.Daub();
            daubedCellCount++;
            // This runs after the count changes because subclasses skip the pattern scan while the
            // count is below the smallest pattern size.
            UpdateCompletedPatterns();

            return true;
        }

        public int GetDaubCount()
        {
            return daubedCellCount;
        }

        public bool isComplete()
        {
            // Void cells are counted toward the total alongside daubs. A 5x5 board with 2 voids is
            // complete after 23 daubs.
            return daubedCellCount + matrixData.VoidCells.Count >= matrixData.cellSet.getCells().Length;
        }

        public List<CellCoordinate> GetNonVoidCellCoordinates()
        {
            List<CellCoordinate> coordinates = new List<CellCoordinate>();
            Cell[,] cells = matrixData.cellSet.getCells();
            // Dimension 0 is columns (x) and dimension 1 is rows (y) throughout this class.
            for (int i = 0; i < cells.GetLength(0); i++)
            {
                for (int j = 0; j < cells.GetLength(1); j++)
                {
                    Cell c = cells[i, j];
                    if (c.IsVoid)
                    {
                        continue;
                    }

                    coordinates.Add(c.coordinates);
                }
            }
            return coordinates;
        }

        public int getNumPatternsCompleted()
        {
            return completedPatterns.Count;
        }

        public List<MatrixPattern> getCompletedPatterns()
        {
            // This is the live list, not a copy, so callers see patterns added later.
            return completedPatterns;
        }

        public bool isPatternComplete(PatternData pdata)
        {
            // for each cell in the pattern, see if it's complete yet.
            foreach (CellCoordinate coordinate in pdata.cellCoordinates)
            {
                Cell c = matrixData.cellSet.getCell(coordinate.x, coordinate.y);

                // Any cell that is still daubable keeps the pattern open.
                if (c.IsDaubable())
                {
                    return false;
                }
            }

            return true;
        }

        public bool isPatternCompleteExceptForCell(PatternData pdata, Cell c)
        {
            // True only if the candidate belongs to the pattern and is itself daubable, and every
            // other cell of the pattern is not daubable.
            bool cellFound = false;
            // for each cell in the pattern, see if it's complete yet.
            foreach (CellCoordinate coordinate in pdata.cellCoordinates)
            {
                if (coordinate.x == c.coordinates.x && coordinate.y == c.coordinates.y)
                {
                    // skip this cell- it's the FindBest candidate we're checking.
                    if (!matrixData.cellSet.getCell(coordinate.x, coordinate.y).IsDaubable())
                    {
                        return false;
                    }
                    else
                    {
                        cellFound = true;
                        continue;
                    }
                }
                else if (matrixData.cellSet.getCell(coordinate.x, coordinate.y).IsDaubable())
                {
                    // this part of the pattern's not daubed yet; they passed in a
                    // cell coord for a non-daubed square that isn't this one.
                    return false;
                }
            }

            // the pattern is only one hit away if the candidate cell is part of it.
            return cellFound;
        }

        public bool isCellInMatrixPattern(Cell cell, List<PatternType> patternTypesToInclude)
        {
            MatrixPatternSet matrixPatternSet = this.matrixData.patternSet;
            foreach (MatrixPattern matrixPattern in matrixPatternSet.getPatterns())
            {
                // A null filter lets every pattern type count.
                if (patternTypesToInclude != null && !patternTypesToInclude.Contains(matrixPattern.patternData.patternType))
                {
                    continue;
                }
                foreach (CellCoordinate current in matrixPattern.patternData.cellCoordinates)
                {
                    if (cell.coordinates.x == current.x && cell.coordinates.y == current.y)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts every pattern that contains the cell, unlike isCellInMatrixPattern, which stops
        /// at the first match.
        /// </summary>
        public int GetCellMatrixPatternCount(Cell cell, List<PatternType> patternTypesToInclude)
        {
            int count = 0;
            MatrixPatternSet matrixPatternSet = this.matrixData.patternSet;
            foreach (MatrixPattern matrixPattern in matrixPatternSet.getPatterns())
            {
                if (patternTypesToInclude != null && !patternTypesToInclude.Contains(matrixPattern.patternData.patternType))
                {
                    continue;
                }
                foreach (CellCoordinate current in matrixPattern.patternData.cellCoordinates)
                {
                    if (cell.coordinates.x == current.x && cell.coordinates.y == current.y)
                    {
                        count++;
                    }
                }
            }            
            return count;
        }

        /// <summary>
        /// Gets the surrounding cells for a given coordinate if any exist.
        /// </summary>
        public List<Cell> GetSurroundingCells(CellCoordinate cc)
        {
            List<Cell> surroundingCells = new List<Cell>();
            // Returns up to eight neighbours, clipped at the edges: a corner yields 3 and an edge
            // cell 5. The centre cell itself is skipped.
            for(int devilX = -1; devilX <= 1; devilX++)
            {
                int x = cc.x + devilX;
                if ( x < 0 || x >= this.matrixData.numCols )
                {
                    continue;
                }
                for(int devilY = -1; devilY <= 1; devilY++)
                {
                    int y = cc.y + devilY;
                    if (y < 0 || y >= this.matrixData.numRows)
                    {
                        continue;
                    }
                    if (y == cc.y && x == cc.x)
                    {
                        continue;
                    }
                    surroundingCells.Add(this.matrixData.cellSet.getCell(x, y));
                }
            }
            return surroundingCells;
        }

        public Cell GetRandomUndaubedCell()
        {
            // start with our null.
            Cell ret = null;

            // get the available undaubed cells.
            List<Cell> undaubed = GetUndaubedCells();

            // if there's still at least one cell we can daub:
            if (undaubed.Count > 0)
            {
                // get a random object!
                System.Random rand = RandomProvider.GetThreadRandom();
                return undaubed[(int)(rand.Next(undaubed.Count))];
            }
            // no luck. return our empty reference.
            return ret;
        }

        /// <summary>
        /// The loops use numCols and numRows rather than the array lengths, and only cells that
        /// IsDaubable accepts are collected.
        /// </summary>
        public List<Cell> GetUndaubedCells()
        {
            // make a new list
            List<Cell> undaubed = new List<Cell>();

            // get our cell array
            Cell[,] cell = this.matrixData.cellSet.getCells();

            // looping through everything determine a cell is undaubed.
            // if it is, add it to the list.
            for (int i = 0; i < this.matrixData.numCols; i++)
            {
                for (int j = 0; j < this.matrixData.numRows; j++)
                {
                    if (cell[i, j].IsDaubable())
                    {
                        undaubed.Add(cell[i, j]);
                    }
                }
            }        

            return undaubed;
        }

        public void AddDevilkinPest(DevilkinPest pest, CellCoordinate cc)
        {
            // add it to our map
            this.matrixData.PestCells.Add(cc, pest);
        }

        public void RemoveDevilkinPest(CellCoordinate cc)
        {
            // remove it from our map.
            this.matrixData.PestCells.Remove(cc);
        }

        /// <summary>
        /// Gets the best pest target cells for a given pest.
        /// </summary>
        /// <returns>The best pest target cell.</returns>
        public List<Cell> GetBestPestTargetCells(DevilkinPest pest, bool skipCurrentCell)
        {
            // Candidates are daubable cells. A cell that already holds a pest is skipped, except
            // this pest's own cell when skipCurrentCell is false.
            Cell[,] cell = this.matrixData.cellSet.getCells();
            List<Cell> undaubed = this.GetUndaubedCells();
            // This floor sits below any reachable score, since scores go negative when other pests
            // crowd a neighbourhood.
            int PEST_SCORE = -1000;
            List<Cell> bestTargetCells = new List<Cell>();
            int x_bounds = cell.GetLength(0) - 1;
            int y_bounds = cell.GetLength(1) - 1;

            foreach (Cell possibleCell in undaubed)
            {
                int scoreOfCell = 0;

                // is this possible target cell already with a devilkin? skip it. (Unless we are supposed to hit the cell we are currently at.)
                if (matrixData.PestCells.ContainsKey(possibleCell.coordinates) && 
                    (skipCurrentCell || matrixData.PestCells[possibleCell.coordinates].GetId() != pest.GetId()))
                {
                    continue;
                }                

                // Score is the number of daubable cells in the 3x3 around the candidate, itself
                // included. It loses one for each other pest within the 3x3 of each of those
                // cells. A free corner with all 4 nearby cells daubable and no other pests scores
                // 4.
                for (int i = Math.Max(0, possibleCell.coordinates.x - 1); i <= Math.Min(x_bounds, possibleCell.coordinates.x + 1); i++)
                {
                    for (int j = Math.Max(0, possibleCell.coordinates.y - 1); j <= Math.Min(y_bounds, possibleCell.coordinates.y + 1); j++)
                    {
                        if (cell[i, j].IsDaubable())
                        {
                            scoreOfCell++;
                        }

                        // go through ALL THE DEVILKINS and check if they're in the 3x3 square around the cell we're going to try
                        foreach (CellCoordinate otherPest in matrixData.PestCells.Keys) 
                        {
                            // Pests are compared by id, so this pest's own position never lowers
                            // the score.
                            if (matrixData.PestCells[otherPest].GetId() == pest.GetId())
                            {
                                // if we're at the same spot as another pest, we're not "competing" against ourself.
                                continue;
                            }
                            else if (otherPest.x >= i - 1 && otherPest.x <= i + 1 && otherPest.y >= j - 1 && otherPest.y <= j + 1)
                            {
                                scoreOfCell--;
                            }
                        }                        
                    }
                }

                // The reset comes before the equality check, so a new best is added at once. Equal
                // scores then gather as ties.
                if (scoreOfCell > PEST_SCORE)
                {
                    bestTargetCells = new List<Cell>();
                    PEST_SCORE = scoreOfCell;
                }

                if (scoreOfCell == PEST_SCORE)
                {
                    bestTargetCells.Add(possibleCell);
                }
            }


            return bestTargetCells;
        }

        public Cell GetBestPestTargetCell(DevilkinPest pest, bool skipCurrentCell)
        {
            List<Cell> bestCells = GetBestPestTargetCells(pest, skipCurrentCell);

            // if we have multiple cells, randomize.
            if (bestCells.Count > 1)
            {
                // Ties are broken uniformly at random. An empty list gives null.
                return bestCells[RandomProvider.GetThreadRandom().Next(bestCells.Count)];
            }

            // one cell? return it!
            if (bestCells.Count == 1)
            {
                return bestCells[0];
            }

            // otherwise, we're done
            return null;
        }

        /// <summary>
        /// Generates a symbol based upon a given column.  This method is used
        /// to determine a replacement symbol for slingshots.
        /// </summary>
        /// <param name="columnIndex">The index of the column on the matrix for the slingshot orb.</param>
        /// <returns>The symbol data to use as the replacment symbol.</returns>
        public SymbolData GenerateReplacementSymbolByColumn(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= this.matrixData.MatrixColumnDefs.Count)
            {
                // fail
                throw new System.IndexOutOfRangeException("Column index " + columnIndex + " does not exist for this matrix.");
            }

            // create a copy of the column definition.
            List<String> available = new List<string>(this.matrixData.MatrixColumnDefs[columnIndex]);
            Cell[,] cell = matrixData.cellSet.getCells();

            // go through every cell in the matrix and remove the symbol that it represents.  The remaining symbols
            // in the available list may be used as a replacement.
            for (int row = 0; row < cell.GetLength(1); row++)
            {
                // Only this column's rows are checked. The values left in the copied definition
                // are the ones not on the board, and the column definition itself is untouched.
                Cell cur = cell[columnIndex, row];
                available.Remove(cur.symbol.getSymbolData().symbolValue.ToString());
            }

            // get our final symbol number for the symbol replacement
            string symbolValue = available[RandomProvider.GetThreadRandom().Next(available.Count)];

            int finalValue = 0;
            try
            {
                // A value that doesn't parse leaves finalValue at 0.
                finalValue = Convert.ToInt32(symbolValue);
            }
            catch (Exception)
            {

            }

            // now create a random symbol for our column!
            return new SymbolData(SymbolType.SYM_NUMBER, finalValue);
        }

        public override string ToString()
        {
            // make the divider
            string ret = new String('-', 5 * this.matrixData.numCols) + "-\n";

            // Each cell prints as "| xx " (5 chars) plus a closing "|", so the dividers need 5
            // dashes per column plus 1. Five columns need 26.
            int cellWidth = this.matrixData.numCols;
            int cellHeight = this.matrixData.numRows;

            string[,] cellRepresentation = new string[cellHeight, cellWidth];
            Cell curCell;
            Cell[,] cell = this.matrixData.cellSet.getCells();
            for (int x = 0; x < cell.GetLength(0); x++)
            {
                for (int y = 0; y < cell.GetLength(1); y++)
                {
                    curCell = cell[x, y];

                    // The array is indexed [y, x] so each output line is one board row. PadLeft(2)
                    // keeps one- and two-char symbols aligned.
                    cellRepresentation[curCell.coordinates.y, curCell.coordinates.x] = curCell.symbol.ToString().PadLeft(2);
                }
            }

            for (int y = 0; y < cellHeight; y++)
            {
                for (int x = 0; x < cellWidth; x++)
                {
                    ret += "| " + cellRepresentation[y, x] + " ";
                }

                ret += "|\n";
            }

            return ret + new String('-', 5 * this.matrixData.numCols) + "-\n";
        }
    }
}
