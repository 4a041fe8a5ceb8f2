using com.pellano.slingo.engine.game;
using System;

namespace com.pellano.slingo.data
{
    [Serializable]
    public class MatrixPattern: ICloneable 
    {
        public PatternData patternData;
        protected bool _isComplete;
                
        public MatrixPattern(PatternData p)
        {
            this.patternData = p;
        }

        /**
         * This will step through each of the cells
         * for this pattern and decide if it is considered
         * complete. This should be called after every updateCell.
         **/
        public bool checkComplete(CellSet cs)
        {
            // Assumes complete, then stops at the first cell that can still be daubed. A pattern
            // with no cells counts as complete.
            this._isComplete = true;

            foreach (CellCoordinate coords in this.patternData.cellCoordinates)       // regardless of pattern... this must be O(n)
            {                
                if ( cs.getCell(coords.x, coords.y).IsDaubable() )
                {
                    this._isComplete = false;
                    break;
                }
            } 

            return _isComplete;
        }
        
        /// <summary>
        /// Returns the result of the last checkComplete call, which is false before the first call.
        /// </summary>
        public bool isComplete()
        {
            return this._isComplete;
        }

        public object Clone()
        {
            return DeepClone();
        }

        public MatrixPattern DeepClone()
        {
            MatrixPattern returnObject = (MatrixPattern)this.MemberwiseClone();

            returnObject.patternData = patternData.DeepClone();

            return returnObject;
        }
    }
}
