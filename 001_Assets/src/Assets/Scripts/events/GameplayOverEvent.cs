/*
 * A payload-free event tagged GAMEPLAY_OVER; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class GameplayOverEvent : BaseEvent
    {
        public GameplayOverEvent()
        {
            type = SlingoEventType.GAMEPLAY_OVER;
        }
    }
}
