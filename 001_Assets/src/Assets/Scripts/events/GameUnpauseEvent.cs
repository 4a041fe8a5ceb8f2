/*
 * A payload-free event tagged GAME_UNPAUSE, also built by the dispatcher's obsolete TriggerEvent
 * overload.
 */
namespace com.pellano.slingo.events
{
    public class GameUnpauseEvent : BaseEvent
    {
        public GameUnpauseEvent()
        {
            type = SlingoEventType.GAME_UNPAUSE;
        }
    }
}
