/*
 * A payload-free event tagged PLAYER_INVENTORY_CHANGED; the constructor only sets its type and
 * nothing else.
 */
namespace com.pellano.slingo.events
{
    public class PlayerInventoryChangedEvent : BaseEvent
    {
        public PlayerInventoryChangedEvent()
        {
            type = SlingoEventType.PLAYER_INVENTORY_CHANGED;
        }
    }
}
