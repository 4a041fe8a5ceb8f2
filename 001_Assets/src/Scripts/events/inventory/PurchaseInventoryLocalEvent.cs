/*
 * Tagged PURCHASE_INVENTORY_LOCAL, it carries purchased powerups as a type-to-quantity dictionary.
 * One constructor wraps a single pair; the other stores a given dictionary by reference.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class PurchaseInventoryLocalEvent : BaseEvent
    {

        public PurchaseInventoryLocalEvent(PowerupType powerupType, int quantity)
        {
            type = SlingoEventType.PURCHASE_INVENTORY_LOCAL;
            // Builds a fresh one-entry dictionary; for example, a type with quantity 3 gives a map
            // holding that type and 3.
            PowerupsPurchased = new Dictionary<PowerupType, int>() { { powerupType, quantity } };
        }
        public PurchaseInventoryLocalEvent(Dictionary<PowerupType, int> powerupsPurchased)
        {
            type = SlingoEventType.PURCHASE_INVENTORY_LOCAL;
            PowerupsPurchased = powerupsPurchased;
        }
        public Dictionary<PowerupType, int> PowerupsPurchased { get; private set; }

    }
}
