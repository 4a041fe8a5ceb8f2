using System;

namespace com.pellano.slingo.data.cellItems
{
    /// <summary>
    /// A reward collected when its cell is daubed: coins, free spins, a bomb.
    /// </summary>
    [Serializable]
    public class CellItemReward : CellItem
    {
        public CellItemReward(CellItemType type, float value) : base(type, value)
        {
        }
    }
}
