/*
 * A payload-free event tagged LEVEL_QUIT; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class LevelQuitEvent : BaseEvent
    {

        public LevelQuitEvent()
        {

            type = SlingoEventType.LEVEL_QUIT;

        }
    }
}
