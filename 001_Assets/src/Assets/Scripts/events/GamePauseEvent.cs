/*
 * A payload-free event tagged GAME_PAUSE, also built by the dispatcher's obsolete TriggerEvent
 * overload.
 */
namespace com.pellano.slingo.events
{
    public class GamePauseEvent : BaseEvent
    {
        public GamePauseEvent()
        {
            type = SlingoEventType.GAME_PAUSE;
        }
    }
}
