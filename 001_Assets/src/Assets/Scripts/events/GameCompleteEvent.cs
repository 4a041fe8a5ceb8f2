/*
 * A payload-free event tagged GAME_COMPLETE, also built by the dispatcher's obsolete TriggerEvent
 * overload.
 */
namespace com.pellano.slingo.events
{
    public class GameCompleteEvent : BaseEvent
    {
        public GameCompleteEvent()
        {
            type = SlingoEventType.GAME_COMPLETE;
        }
    }
}
