using System;

namespace com.pellano.slingo.data.cellItems
{
    /// <summary>
    /// An item on a matrix cell (engine side; the tile the player sees is the view's CellItem).
    /// Value: the coins or spins of a reward, the hits left on a blocker.
    /// </summary>
    [Serializable]
    public class CellItem : ICloneable
    {
        public CellItem(CellItemType type, float value)
        {
            ItemType = type;
            Value = value;
        }

        public CellItemType ItemType { get; protected set; }

        public float Value { get; set; }

        public object Clone()
        {
            return DeepClone();
        }

        public virtual CellItem DeepClone()
        {
            return (CellItem)MemberwiseClone();
        }
    }
}
