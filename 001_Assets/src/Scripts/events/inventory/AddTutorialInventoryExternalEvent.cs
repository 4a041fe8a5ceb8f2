/*
 * Tagged ADD_TUTORIAL_INVENTORY_EXTERNAL, it keeps the caller's powerup-to-count dictionary by
 * reference, so later edits to it show through PowerupsConsumed.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class AddTutorialInventoryExternalEvent : BaseEvent
    {

        public AddTutorialInventoryExternalEvent(Dictionary<PowerupType, int> powerupsConsumed)
        {
            type = SlingoEventType.ADD_TUTORIAL_INVENTORY_EXTERNAL;
            PowerupsConsumed = powerupsConsumed;
        }
        public Dictionary<PowerupType, int> PowerupsConsumed { get; private set; }

    }
}
