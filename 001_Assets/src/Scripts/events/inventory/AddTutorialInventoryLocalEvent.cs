/*
 * Tagged ADD_TUTORIAL_INVENTORY_LOCAL, it stores the given powerup-to-count dictionary as
 * PowerupsToAdd, by reference, and fixes it at construction.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class AddTutorialInventoryLocalEvent : BaseEvent
    {

        public AddTutorialInventoryLocalEvent(Dictionary<PowerupType, int> powerupsConsumed)
        {
            type = SlingoEventType.ADD_TUTORIAL_INVENTORY_LOCAL;
            PowerupsToAdd = powerupsConsumed;
        }
        public Dictionary<PowerupType, int> PowerupsToAdd { get; private set; }

    }
}
