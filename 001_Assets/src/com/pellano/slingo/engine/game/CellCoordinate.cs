using System;
namespace com.pellano.slingo.engine.game
{

    /**
        struct grouping the coordinates of a cell in the cell set
    */
    [Serializable]
    public struct CellCoordinate
    {
        public CellCoordinate(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int x, y;
        /// <summary>
        /// Formats as "x,y", for example (3,4) gives "3,4".
        /// </summary>
        public override string ToString()
        {
            return x.ToString() + ',' + y.ToString();
        }
    }
}
