namespace com.pellano.slingo.engine.game
{
    using System.Collections.Generic;
    using System;
    using com.pellano.slingo.data;
    using System.Linq;
    using com.pellano.slingo.data.cellItems;
    using com.pellano.slingo.player;

    /// <summary>
    /// MatrixClassic object represents a normal slingo board. 
    /// </summary>
    public class MatrixClassic : Matrix
    {
        public MatrixClassic(string levelId, MatrixData data) : base(levelId, data)
        {
        }

        /// <summary>
        /// Gets the cell in the matrix that equals the provided symbol.
        /// If no such symbol exists in the grid, null will be returned.
        /// </summary>
        /// <returns>The cell in the matrix that equals the provided symbol data, otherwise null.</returns>
        public Cell getCellBySymbol(SymbolData symbol, int columnIndex)
        {
            Cell[,] cells = matrixData.cellSet.getCells();
            for (int j = 0; j < matrixData.numRows; j++)
            {
                // exit early if we found our cell.
                if (cells[columnIndex, j].symbol.getSymbolData().Equals(symbol))
                {
                    return cells[columnIndex, j]; ;
                }
            }

            // return the default value, null.
            return null;
        }

        public override MatrixType GetMatrixType()
        {
            return MatrixType.CLASSIC;
        }

        public override void UpdateCompletedPatterns()
        {
            MatrixPatternSet set = matrixData.patternSet;
            if (this.daubedCellCount >= set.smallestPatternSize)
            {
                List<MatrixPattern> patterns = set.getPatterns();
                foreach (MatrixPattern p in patterns)
                {
                    if (p.isComplete())
                    {
                        continue;
                    }

                    bool complete = p.checkComplete(matrixData.cellSet);
                    if (complete)
                    {
                        completedPatterns.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the undaubed cells based upon a given symbol.
        /// </summary>
        public override List<Cell> getUndaubedCellsBySymbol(SymbolData symbol, int columnIndex)
        {
            List<Cell> cells = new List<Cell>();
            Cell[,] cell = this.matrixData.cellSet.getCells();

            switch (symbol.symbolType)
            {
                case SymbolType.SYM_NUMBER:
                    {
                        Cell found = getCellBySymbol(symbol, columnIndex);
                        if (found != null && !found.IsDaubed)
                        {
                            cells.Add(found);
                        }
                        break;
                    }
                case SymbolType.SYM_JOKER:
                case SymbolType.SYM_NEXT_SPIN_JOKER:
                case SymbolType.SYM_FRIENDLY_JOKER:
                case SymbolType.SYM_ROCKET:
                    for (int i = 0; i < matrixData.numRows; i++)
                    {
                        if (cell[columnIndex, i].IsDaubable())
                        {
                            cells.Add(cell[columnIndex, i]);
                        }
                    }
                    break;
                case SymbolType.SYM_SUPER_JOKER:
                    // get all UNDAUBED cells for all columns.
                    for (int i = 0; i < matrixData.numCols; i++)
                    {
                        for (int j = 0; j < matrixData.numRows; j++)
                        {
                            if (cell[i, j].IsDaubable())
                            {
                                cells.Add(cell[i, j]);
                            }
                        }
                    }
                    break;
            }

            return cells;
        }

        /// <summary>
        /// Gets the undaubed cells by column index.
        /// </summary>
        public List<Cell> GetUndaubedCellsByColumn(int columnIndex)
        {
            Cell[,] cell = this.matrixData.cellSet.getCells();
            List<Cell> cells = new List<Cell>();
            for (int i = 0; i < matrixData.numRows; i++)
            {
                if (cell[columnIndex, i].IsDaubable())
                {
                    cells.Add(cell[columnIndex, i]);
                }
            }

            return cells;
        }

        public override Cell GetRandomUndaubedCell(int columnIndex)
        {
            // start with our null.
            Cell ret = null;

            // get the available undaubed cells.
            List<Cell> undaubed = GetUndaubedCellsByColumn(columnIndex);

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

        public Cell GetBestUndaubedCell()
        {
            List<Cell> undaubed = GetUndaubedCells();

            return FindBestUndaubedCell(undaubed);
        }

        public Cell GetBestUndaubedCell(int columnIndex)
        {
            List<Cell> undaubed = GetUndaubedCellsByColumn(columnIndex);

            return FindBestUndaubedCell(undaubed);
        }

        public override void convertToRandomUnusedCell(ref Cell cell)
        {
            throw new NotSupportedException("A classic matrix does not convert cells.");
        }

        protected override void initializeCells()
        {
            if (!TutorialManager.Instance.IsTutorialConstructed)
            {
                // create an array of symbols to fill the grid.
                CellSet cells = new CellSet(matrixData.numCols, matrixData.numRows);

                Cell c;

                // loop through all columns & remaining numbers; 
                for (int row = 0; row < matrixData.numCols; row++)
                {
                    List<String> numbersForColumn = matrixData.MatrixColumnDefs[row];
                    List<int> indexes = Enumerable.Range(0, numbersForColumn.Count).ToList();
                    for (int col = 0; col < matrixData.numRows; col++)
                    {
                        c = new Cell(row, col);  // this was x,y
                                                 // check if there are no voids cell defined.
                        if (matrixData.VoidCells.Exists((CellCoordinate vc) => { return vc.x == row && vc.y == col; }))
                        {
                            MatrixSymbol voidedSymbol = new MatrixSymbol(new SymbolData(SymbolType.SYM_VOID, -1));
                            c.symbol = voidedSymbol;
                        }
                        else
                        {
                            int index = RandomProvider.GetThreadRandom().Next(indexes.Count);
                            int replacementValue = Convert.ToInt32(numbersForColumn[indexes[index]]);
                            indexes.RemoveAt(index);
                            MatrixSymbol symbol = new MatrixSymbol(new SymbolData(SymbolType.SYM_NUMBER, replacementValue));
                            c.symbol = symbol;
                        }

                        cells.addCell(c);
                    }
                }

                this.matrixData.cellSet = cells;
            }
            initializeCellItems();
        }

        protected void initializeCellItems()
        {
            List<CellCoordinate> validCoordinates = GetNonVoidCellCoordinates();

            // Apply cell rewards from the reward pool for the matrix.
            foreach (CellItemData rewardData in matrixData.CellRewards)
            {
                if (rewardData.Item is CellItemMysteryReward)
                {
                    // skip it, we'll handle it later
                    // we have to resolve them last so they don't land on items.
                    continue;
                }

                Cell cell = matrixData.cellSet.getCell(rewardData.Coordinates.x, rewardData.Coordinates.y);
                if (cell != null)
                {
                    // add the item to our cell.
                    cell.items.Add(rewardData.Item);
                }

                // remove this coordinate from the list
                validCoordinates.Remove(rewardData.Coordinates);
            }
            matrixData.CellBlockers.ForEach(blocker => validCoordinates.Remove(blocker.Coordinates));

            // if this is new to the user, mysteries need to resolve down to score multiplers so it can ensure
            // they do not win during the tutorial phase.
            Player player = DataManager.Instance.GetCurrentPlayer();
            ServerLevelData levelData = player.GetLevelDataViaId(levelId);
            bool isNewLevel = (levelData != null && levelData.maxStars > 0) ? false : true;

            // iterate through the mystery items.
            foreach (CellItemData rewardData in matrixData.CellRewards)
            {
                if (rewardData.Item is CellItemMysteryReward)
                {
                    CellItemMysteryReward mystery = (CellItemMysteryReward)rewardData.Item;
                    // on a new level, resolve the reward now (roll for it); elsewhere it resolves when it is daubed.
                    if (isNewLevel == true && SlingoKingdom.instance.IsChallenge == false)
                    {
                        mystery.ResolveReward();
                    }

                    // pick a random spot from our valid locations for the mystery.
                    int index = UnityEngine.Random.Range(0, validCoordinates.Count);
                    rewardData.Coordinates = validCoordinates[index];

                    // remove it from our list of available coordinates.
                    validCoordinates.RemoveAt(index);

                    // get the cell at the coordinate.
                    Cell cell = matrixData.cellSet.getCell(rewardData.Coordinates.x, rewardData.Coordinates.y);

                    // add the item to the cell's items.
                    if (cell != null)
                    {
                        cell.items.Add(rewardData.Item);
                    }
                }
            }

            // Apply any existing blockers.
            foreach (CellItemData rewardData in matrixData.CellBlockers)
            {
                Cell cell = matrixData.cellSet.getCell(rewardData.Coordinates.x, rewardData.Coordinates.y);
                if (cell != null)
                {
                    cell.items.Add(rewardData.Item);
                }
            }
        }

        public Cell FindBestUndaubedCell(List<Cell> undaubed)
        {
            // get all the patterns.
            List<MatrixPattern> patterns = matrixData.patternSet.getPatterns();

            Cell FindBestUndaubedCell = null;
            int mostCompa = 0;

            // ensure we have candidates.
            if (undaubed.Count > 0)
            {
                // for each possible cell...
                foreach (Cell cell in undaubed)
                {
                    int pcompa = 0;
                    foreach (MatrixPattern pat in patterns)
                    {
                        if (pat.isComplete())
                        {
                            continue;
                        }
                        // can we get this pattern to complete by hitting that square?
                        if (this.isPatternCompleteExceptForCell(pat.patternData, cell))
                        {
                            // yup? we've got more possibilities here!
                            pcompa++;
                        }
                    }
                    if (pcompa > mostCompa)
                    {
                        FindBestUndaubedCell = cell;
                        mostCompa = pcompa;
                    }
                }

                // did we not find one? get a random one
                if (FindBestUndaubedCell != null)
                {
                    return FindBestUndaubedCell;
                }
                else
                {
                    // get a random candidate
                    System.Random rand = RandomProvider.GetThreadRandom();
                    return undaubed[(int)(rand.Next(undaubed.Count))];
                }
            }

            // no cell. return null;
            return null;
        }

        public Cell FindBestUndaubedCellForSlingoSetups(List<Cell> undaubed)
        {
          // If there are no cells, just return null.
          if (undaubed.Count <= 0)
          {
            return null;
          }
        
          // If there is only one cell left, just return it.
          if (undaubed.Count == 1)
          {
            return undaubed[0];
          }

          // 1. Find all the cells that are part of the fewest SLINGO patterns.
          int fewestSlingoPatternsCount = int.MaxValue;
          List<Cell> cellsInFewestSlingoPatterns = new List<Cell>();

          // For each available cell, find the cells that are part of the fewest slingo patterns.
          foreach (Cell cell in undaubed)
          {
            List<PatternType> slingoPatternType = new List<PatternType>();
            slingoPatternType.Add(PatternType.SLINGO);
            int slingoCount = this.GetCellMatrixPatternCount(cell, slingoPatternType);
              
            // Check if this is the smallest amount of slingo patterns any of the 
            // other undaubed cells are apart of.
            if (slingoCount < fewestSlingoPatternsCount)
            {
              fewestSlingoPatternsCount = slingoCount;
              cellsInFewestSlingoPatterns = new List<Cell>();
              cellsInFewestSlingoPatterns.Add(cell);
            }
            // See if this is as low as some of the other undaubed slingo patterns
            // then store it as an equal.
            else if (slingoCount == fewestSlingoPatternsCount)
            {
              cellsInFewestSlingoPatterns.Add(cell);
            }
          }

          // DM-6219
          // If there's more than one, randomly select one.
          // If not, just return what we have.
          if (cellsInFewestSlingoPatterns.Count > 0)
          {
            return cellsInFewestSlingoPatterns.Count > 1 ? cellsInFewestSlingoPatterns[RandomProvider.GetThreadRandom().Next(cellsInFewestSlingoPatterns.Count)]: cellsInFewestSlingoPatterns[0];
          }

          return null;
        }
    }
}
