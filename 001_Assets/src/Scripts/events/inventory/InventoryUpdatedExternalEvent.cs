/*
 * Tagged INVENTORY_UPDATED_EXTERNAL, it carries inventory as a loosely typed string-to-object
 * dictionary, so listeners must cast each value themselves.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class InventoryUpdatedExternalEvent : BaseEvent
    {

        public InventoryUpdatedExternalEvent(Dictionary<string, object> inventoryJson)
        {
            type = SlingoEventType.INVENTORY_UPDATED_EXTERNAL;
            InventoryJson = inventoryJson;
        }
        public Dictionary<string, object> InventoryJson { get; private set; }

    }
}
