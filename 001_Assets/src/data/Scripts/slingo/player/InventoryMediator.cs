/*
 * Holds a per-type powerup count that only this class changes. The server's inventory event
 * replaces the count wholesale, while local consume, tutorial, purchase and cheat events adjust it
 * entry by entry. Every handler that changes the count ends in DispatchStock, which broadcasts a
 * full map covering every PowerupType. Consumes and tutorial grants are forwarded outward after
 * the local change, but purchases are not. The constructor subscribes six handlers, and Destroy
 * removes the same six.
 */
using System;
using System.Collections.Generic;

using com.pellano.slingo.events;

namespace com.pellano.slingo.player
{
    /// <summary>
    /// Keeps the player's powerup stock between the server's inventory ("POWER_UP": [{itemType, amount}]) and the game:
    /// answers and announces the stock with InventoryUpdatedLocalEvent, and passes consumed and tutorial powerups on
    /// to the server side as external events.
    /// </summary>
    public class InventoryMediator
    {
        /// <summary>
        /// Keys of the server's inventory form, shared by the reader below and
        /// GetSerializedInventory, so both directions keep one shape.
        /// </summary>
        private const string POWER_UP = "POWER_UP";
        private const string ITEM_TYPE = "itemType";
        private const string AMOUNT = "amount";

        /// <summary>
        /// Holds only the types the server listed or that local events touched; DispatchStock
        /// reports every missing type as 0.
        /// </summary>
        private Dictionary<PowerupType, int> powerupStock;

        public InventoryMediator()
        {
            powerupStock = new Dictionary<PowerupType, int>();
            // Destroy removes exactly these six pairs, so a handler added here needs a matching
            // RemoveListener there.
            EventDispatcher.AddListener(SlingoEventType.INVENTORY_UPDATED_EXTERNAL, OnInventoryUpdatedExternal);
            EventDispatcher.AddListener(SlingoEventType.REQUEST_INVENTORY_LOCAL, OnRequestInventoryLocal);
            EventDispatcher.AddListener(SlingoEventType.CONSUME_INVENTORY_LOCAL, OnConsumeInventoryLocal);
            EventDispatcher.AddListener(SlingoEventType.ADD_TUTORIAL_INVENTORY_LOCAL, OnAddTutorialInventoryLocal);
            EventDispatcher.AddListener(SlingoEventType.PURCHASE_INVENTORY_LOCAL, OnPurchaseInventoryLocal);
            EventDispatcher.AddListener(SlingoEventType.CHEAT, OnCheat);
        }

        public void Destroy()
        {
            EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_EXTERNAL, OnInventoryUpdatedExternal);
            EventDispatcher.RemoveListener(SlingoEventType.REQUEST_INVENTORY_LOCAL, OnRequestInventoryLocal);
            EventDispatcher.RemoveListener(SlingoEventType.CONSUME_INVENTORY_LOCAL, OnConsumeInventoryLocal);
            EventDispatcher.RemoveListener(SlingoEventType.ADD_TUTORIAL_INVENTORY_LOCAL, OnAddTutorialInventoryLocal);
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_INVENTORY_LOCAL, OnPurchaseInventoryLocal);
            EventDispatcher.RemoveListener(SlingoEventType.CHEAT, OnCheat);
        }

        /// The stock in the server's inventory form, for the saved player data.
        public Dictionary<string, object> GetSerializedInventory()
        {
            List<object> powerups = new List<object>();
            foreach (KeyValuePair<PowerupType, int> pair in powerupStock)
            {
                // Adds one entry per held type, in dictionary order; for example, a type with 3
                // becomes {itemType: its enum name, amount: 3}.
                powerups.Add(new Dictionary<string, object> { { ITEM_TYPE, pair.Key.ToString() }, { AMOUNT, pair.Value } });
            }
            return new Dictionary<string, object> { { POWER_UP, powerups } };
        }

        private void OnInventoryUpdatedExternal(IEvent evt)
        {
            Dictionary<string, object> inventory = ((InventoryUpdatedExternalEvent)evt).InventoryJson;
            // Without a POWER_UP list, the event changes nothing and broadcasts nothing.
            if (inventory == null || !inventory.ContainsKey(POWER_UP))
            {
                return;
            }

            // Replaced, not merged: a type absent from the server's list reads 0 in the next
            // broadcast.
            powerupStock.Clear();
            foreach (object entry in (List<object>)inventory[POWER_UP])
            {
                Dictionary<string, object> item = (Dictionary<string, object>)entry;
                PowerupType type;
                // Names that PowerupType doesn't define are skipped instead of throwing; a type
                // listed twice keeps its last amount.
                if (Enum.TryParse(item[ITEM_TYPE].ToString(), out type))
                {
                    // Convert.ToInt32 takes the amount in whatever numeric type the JSON reader
                    // produced.
                    powerupStock[type] = Convert.ToInt32(item[AMOUNT]);
                }
            }
            DispatchStock();
        }

        private void OnRequestInventoryLocal(IEvent evt)
        {
            DispatchStock();
        }

        private void OnConsumeInventoryLocal(IEvent evt)
        {
            Dictionary<PowerupType, int> consumed = ((ConsumeInventoryLocalEvent)evt).PowerupsConsumed;
            // The local stock drops first; the external event then carries the same dictionary the
            // caller sent.
            AddStock(consumed, -1);
            EventDispatcher.TriggerEvent(new ConsumeInventoryExternalEvent(consumed));
            DispatchStock();
        }

        private void OnAddTutorialInventoryLocal(IEvent evt)
        {
            Dictionary<PowerupType, int> added = ((AddTutorialInventoryLocalEvent)evt).PowerupsToAdd;
            AddStock(added, 1);
            EventDispatcher.TriggerEvent(new AddTutorialInventoryExternalEvent(added));
            DispatchStock();
        }

        private void OnPurchaseInventoryLocal(IEvent evt)
        {
            // Counted locally only: no external event is raised, unlike consumes and tutorial
            // grants.
            AddStock(((PurchaseInventoryLocalEvent)evt).PowerupsPurchased, 1);
            DispatchStock();
        }

        // The debug panel's "add" (AddInventoryCheatParams): stocked and awarded on the server as a tutorial's powerups are.
        private void OnCheat(IEvent evt)
        {
            // Other cheat kinds give null from the as-cast and are ignored.
            AddInventoryCheatParams add = ((CheatEvent)evt).CheatParams as AddInventoryCheatParams;
            if (add != null)
            {
                OnAddTutorialInventoryLocal(new AddTutorialInventoryLocalEvent(new Dictionary<PowerupType, int> { { add.PowerupType, add.Quantity } }));
            }
        }

        private void AddStock(Dictionary<PowerupType, int> powerups, int sign)
        {
            foreach (KeyValuePair<PowerupType, int> pair in powerups)
            {
                int stock;
                // A type not yet held starts from 0, the default that TryGetValue leaves.
                powerupStock.TryGetValue(pair.Key, out stock);
                // Clamped at 0: consuming 3 with 2 in stock leaves 0, not -1.
                powerupStock[pair.Key] = Math.Max(0, stock + sign * pair.Value);
            }
        }

        // Every powerup type is in the stock sent (0 if none): its listeners read the stock of each of their buttons.
        private void DispatchStock()
        {
            // Built fresh each time, so later stock changes never alter a map already sent.
            Dictionary<PowerupType, int> stock = new Dictionary<PowerupType, int>();
            foreach (PowerupType type in Enum.GetValues(typeof(PowerupType)))
            {
                int amount;
                powerupStock.TryGetValue(type, out amount);
                stock[type] = amount;
            }
            EventDispatcher.TriggerEvent(new InventoryUpdatedLocalEvent(stock));
        }
    }
}
