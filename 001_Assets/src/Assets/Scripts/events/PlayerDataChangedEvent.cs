/*
 * A payload-free event tagged PLAYER_DATA_CHANGED; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class PlayerDataChangedEvent : BaseEvent
    {
        public PlayerDataChangedEvent()
        {
            type = SlingoEventType.PLAYER_DATA_CHANGED;
        }
    }
}
