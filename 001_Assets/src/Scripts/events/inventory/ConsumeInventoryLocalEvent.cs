/*
 * Tagged CONSUME_INVENTORY_LOCAL, it stores the given powerup-to-count dictionary as
 * PowerupsConsumed, by reference, and fixes it at construction.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class ConsumeInventoryLocalEvent : BaseEvent
    {

        public ConsumeInventoryLocalEvent(Dictionary<PowerupType, int> powerupsConsumed)
        {
            type = SlingoEventType.CONSUME_INVENTORY_LOCAL;
            PowerupsConsumed = powerupsConsumed;
        }
        public Dictionary<PowerupType, int> PowerupsConsumed { get; private set; }

    }
}
