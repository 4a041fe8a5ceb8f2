using System;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.data.cellItems
{
    /// <summary>
    /// A cell item of the level config and where it goes (a mystery gets its coordinates when the matrix is built).
    /// </summary>
    [Serializable]
    public class CellItemData : ICloneable
    {
        public CellItemData(CellItem item, CellCoordinate coordinates)
        {
            Item = item;
            Coordinates = coordinates;
        }

        public CellItem Item { get; set; }

        public CellCoordinate Coordinates { get; set; }

        public object Clone()
        {
            return DeepClone();
        }

        public CellItemData DeepClone()
        {
            return new CellItemData(Item.DeepClone(), Coordinates);
        }
    }
}
