/*
 * Wraps a columns-by-rows grid of Cell objects addressed as [x, y]. addCell places a cell at its
 * own coordinates, and getCell reads with an upper-bound check. swapCells exchanges two slots and
 * rewrites their coordinates so each cell still matches its slot. DeepClone rebuilds the grid from
 * cell clones.
 */
using System;
namespace com.pellano.slingo.engine.game
{
    /**
        CellSet class wrapping the cells[][] array, holding the cell data for the slingo matrix
    */
    [Serializable]
    public class CellSet : ICloneable
    {
        protected Cell[,] cells;

        public CellSet(int cols, int rows)
        {
            this.cells = new Cell[cols,rows];
        }
        public Cell[,] getCells()
        {
            // Returns the internal array itself, so writes through it change this set.
            return this.cells;
        }
        public void addCell(Cell cell)
        {
            this.cells[cell.coordinates.x, cell.coordinates.y] = cell;
        }
        public Cell getCell(int x, int y)
        {
            // Indexes at or beyond the grid size give null; negative indexes are not checked and
            // throw IndexOutOfRangeException.
            return (x >= cells.GetLength(0) || y >= cells.GetLength(1)) ? null : this.cells[x, y];
        }
        public void clearCells()
        {
            this.cells = new Cell[cells.GetLength(0), cells.GetLength(1)];
        }

        /// <summary>
        /// Both slots must hold cells, because each one's coordinates are rewritten after the
        /// exchange.
        /// </summary>
        public void swapCells(int x1, int y1, int x2, int y2)
        {
            Cell temp = cells[x1, y1];
            cells[x1, y1] = cells[x2, y2];
            cells[x2, y2] = temp;

            cells[x1, y1].coordinates.x = x1;
            cells[x1, y1].coordinates.y = y1;
            
            cells[x2, y2].coordinates.x = x2 ;
            cells[x2, y2].coordinates.y = y2;

        }

        public object Clone()
        {
            return DeepClone();
        }
        public CellSet DeepClone()
        {
            // MemberwiseClone leaves the copy pointing at this grid array. clearCells must give it
            // a fresh array before cells are added, or the clone would write into the original's
            // grid; empty slots stay null.
            CellSet ret = (CellSet)MemberwiseClone();
            ret.clearCells();
            for (int i = 0; i < this.cells.GetLength(0); i++)
            {
                for (int j = 0; j < this.cells.GetLength(1); j++)
                {
                    Cell curCell = (this.getCell(i, j));
                    if (curCell != null)
                    {
                        ret.addCell(curCell.DeepClone());
                    }
                }
            }
            return ret;
        }

    }
}
