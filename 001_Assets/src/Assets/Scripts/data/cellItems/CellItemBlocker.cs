using System;

namespace com.pellano.slingo.data.cellItems
{
    /// <summary>
    /// A blocker covering its cell; each daub on the cell takes one hit off its Value, the cell is daubable again at 0.
    /// </summary>
    [Serializable]
    public class CellItemBlocker : CellItem
    {
        public CellItemBlocker(CellItemType type, float value) : base(type, value)
        {
        }
    }
}
