/*
 * Models one slot of the matrix: its coordinates, the symbol it shows, a daub flag and a list of
 * cell items such as rewards and blockers. A cell is daubable only when it is not yet daubed and
 * its symbol is not SYM_VOID. Item queries filter the items list by runtime type, and DeepClone
 * returns a copy with its own symbol and item list.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.engine.game
{
    using CellItem = com.pellano.slingo.data.cellItems.CellItem;
    /**
        Class describing a cell in the slingo matrix. can have daub status and hold a symbol
        @note the class doesnt have a reference to its parent set
    */
    [Serializable]
    public class Cell : ICloneable
    {
        public bool IsDaubed { get; protected set; }
        /// <summary>
        /// Derived from the symbol on every read, and the setter does nothing; symbol must be
        /// assigned before this is read.
        /// </summary>
        public bool IsVoid { get { return symbol.getSymbolData().symbolType == SymbolType.SYM_VOID; } protected set { } }
        public CellCoordinate coordinates;

        protected bool daubed;
        public MatrixSymbol symbol;
        public System.Collections.Generic.List<CellItem> items;
        
        /// <summary>
        /// Sets only the coordinates, the daub flag and an empty item list; symbol stays null until
        /// assigned.
        /// </summary>
        public Cell(int x, int y)
        {
            this.coordinates.x = x;
            this.coordinates.y = y;
            IsDaubed = false;
            this.items = new List<CellItem>();

        }
        public bool IsDaubable()
        {
            return !IsDaubed && !IsVoid;
        }
        public void Daub()
        {
            IsDaubed = true;
        }
        public void Undaub()
        {
            IsDaubed = false;
        }
        public List<CellItem> getRewards()
        {
            return getItemsOfType<CellItemReward>();
        }
        public List<CellItem> getBlockers()
        {
            return getItemsOfType<CellItemBlocker>();
        }

        /// <summary>
        /// Keeps blockers whose Value is above 0; for example, blockers with Values 2 and 0 yield
        /// only the first.
        /// </summary>
        public List<CellItem> GetActiveBlockers()
        {
            List<CellItem> blockers = getBlockers();
            List<CellItem> activeBlockers = new List<CellItem>();
            foreach (CellItem blocker in blockers)
            {
                if (blocker.Value > 0)
                {
                    activeBlockers.Add(blocker);
                }
            }

            return activeBlockers;
        }

        public object Clone()
        {
            return DeepClone();
        }
        public Cell DeepClone()
        {
            // MemberwiseClone copies the daub state and the coordinates struct by value. The
            // symbol is then cloned and the items list rebuilt, but the same item objects are
            // added, so the original and the copy share their items.
            Cell ret = (Cell)MemberwiseClone();
            if (this.symbol != null)
                ret.symbol = symbol.DeepClone();
            ret.items = new System.Collections.Generic.List<CellItem>();
            foreach (CellItem cellItem in items)
            {
                ret.items.Add(cellItem);
            }

          return ret;
        }


        // Helper functions
        protected List<CellItem> getItemsOfType<T>()
        {
            // Matches by runtime type with is, so subclasses of T match too, and keeps the items
            // in their original order.
            List<CellItem> returnList = new List<CellItem>();
            foreach (CellItem cellItem in items)
            {
                if (cellItem is T) returnList.Add(cellItem);
            }
            return returnList;
        }

    }
}
