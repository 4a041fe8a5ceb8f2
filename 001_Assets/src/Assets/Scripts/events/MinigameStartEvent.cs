/*
 * A payload-free event tagged MINIGAME_START; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class MinigameStartEvent : BaseEvent
    {
        public MinigameStartEvent()
        {
            type = SlingoEventType.MINIGAME_START;
        }
    }
}
