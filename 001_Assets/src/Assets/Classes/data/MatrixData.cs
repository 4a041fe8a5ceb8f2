/*
 * Serializable description of a level's play grid: its size, type, patterns, cell contents, reward
 * and blocker items, per-column value lists, void cells and pest cells. The constructor sizes the
 * CellSet and starts every collection empty. DeepClone rebuilds each collection so the copy can be
 * changed independently. ResetDefaultMatrixColumnDefs fills the column lists with consecutive
 * numbers.
 */
using System;
using com.pellano.slingo.data.cellItems;
using System.Collections.Generic;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.data
{
    [Serializable]
    public class MatrixData: ICloneable
    {
        /// <summary>
        /// Rows and columns are fixed by the constructor unless a subclass sets them.
        /// </summary>
        public int numCols { get; protected set; }
        public int numRows { get; protected set; }
        public int type { get; set; }
        public MatrixPatternSet patternSet { get; set; }
        public CellSet cellSet { get; set; }
        public List<CellItemData> CellRewards { get; set; }
        public List<CellItemData> CellBlockers {get; set; }
        public List<List<String>> MatrixColumnDefs { get; set; }
        public List<CellCoordinate> VoidCells { get; set; }
        public Dictionary<CellCoordinate, DevilkinPest> PestCells { get; set; }

        public MatrixData(int numRows, int numCols)
        {                         
            this.numRows = numRows;
            this.numCols = numCols;
            // CellSet takes the column count first, the reverse of this constructor's parameter
            // order.
            cellSet = new CellSet(this.numCols, this.numRows);
            patternSet = new MatrixPatternSet(); 
            CellRewards = new List<CellItemData>();
            CellBlockers = new List<CellItemData>();
            MatrixColumnDefs = new List<List<String>>();
            VoidCells = new List<CellCoordinate>();
            PestCells = new Dictionary<CellCoordinate, DevilkinPest>();
        }        

        public object Clone()
        {
            return DeepClone();
        }

        public MatrixData DeepClone()
        {
            // MemberwiseClone carries over the size and type; every reference member is replaced
            // below.
            MatrixData returnObject = (MatrixData)this.MemberwiseClone();
            
            returnObject.patternSet = this.patternSet.DeepClone();
            returnObject.cellSet = this.cellSet.DeepClone();
            returnObject.CellRewards = new List<CellItemData>();
            foreach (CellItemData cell in this.CellRewards)
            {
                returnObject.CellRewards.Add(cell.DeepClone());
            }
            returnObject.CellBlockers = new List<CellItemData>();
            foreach (CellItemData cell in this.CellBlockers)
            {
                returnObject.CellBlockers.Add(cell.DeepClone());
            }
            
            returnObject.MatrixColumnDefs = new List<List<string>>();

            foreach(List<string> columnDef in this.MatrixColumnDefs)
            {
                List<String> newColumnDef = new List<string>();

                foreach(String val in columnDef)
                {
                    String newVal = string.Copy(val);
                    newColumnDef.Add(newVal);
                }

                returnObject.MatrixColumnDefs.Add(newColumnDef);
            }

            returnObject.VoidCells = new List<CellCoordinate>();
            foreach(CellCoordinate coord in this.VoidCells)
            {
                CellCoordinate new_coord = new CellCoordinate(coord.x, coord.y);
                returnObject.VoidCells.Add(new_coord);   
            }

            // The coordinate keys are recreated, but the DevilkinPest values are shared with the
            // source, not cloned.
            returnObject.PestCells = new Dictionary<CellCoordinate, DevilkinPest>();
            foreach(CellCoordinate coord in this.PestCells.Keys)
            {
                CellCoordinate new_coord = new CellCoordinate(coord.x, coord.y);
                returnObject.PestCells.Add(new_coord, this.PestCells[new_coord]);
            }

            return returnObject;        
        }

        public void ResetDefaultMatrixColumnDefs()
        {
            // Each column gets a run of consecutive numbers stored as strings: 15 per column, or
            // 14 when there are 7 columns.
            int unitColWidth = 15;
            if( this.numCols == 7 )
            {
                unitColWidth = 14;
            }

            // Replaces any existing column definitions rather than appending to them.
            this.MatrixColumnDefs = new List<List<string>>();

            for( int i = 0; i < this.numCols; i++ )
            {
                List<string> thisColumn = new List<string>();
                // Column i covers i*w+1 through (i+1)*w, so 5 columns of 15 give 1-15, 16-30 and
                // so on up to 61-75, 7 columns of 14 end with 85-98, and 0 columns give an empty
                // list.
                for( int j = (i * unitColWidth) + 1; j <= ((i+1) * unitColWidth); j++ )
                {
                    thisColumn.Add( j.ToString() );
                }

                this.MatrixColumnDefs.Add(thisColumn);
            }
        }
    }
}
