/*
 * Tagged INVENTORY_UPDATED_LOCAL, it carries a powerup-to-count stock dictionary, held by
 * reference and fixed at construction.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class InventoryUpdatedLocalEvent : BaseEvent
    {

        public InventoryUpdatedLocalEvent(Dictionary<PowerupType, int> powerupStock)
        {
            type = SlingoEventType.INVENTORY_UPDATED_LOCAL;
            PowerupStock = powerupStock;
        }
        public Dictionary<PowerupType, int> PowerupStock { get; private set; }

    }
}
