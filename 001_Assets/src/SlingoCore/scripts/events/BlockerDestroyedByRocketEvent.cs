/*
 * Event tagged BLOCKER_DESTROYED_BY_ROCKET. Its ball field stays null unless a caller assigns it
 * after construction.
 */
namespace com.pellano.slingo.events
{
    public class BlockerDestroyedByRocketEvent : BaseEvent
    {
        public BallController ball;

        public BlockerDestroyedByRocketEvent()
        {
            type = SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET;
        }
    }
}
