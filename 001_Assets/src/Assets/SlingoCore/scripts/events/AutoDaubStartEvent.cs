/*
 * Event with no payload, tagged AUTODAUB_START and reported through BaseEvent's GetEventType.
 */
namespace com.pellano.slingo.events
{
    public class AutoDaubStartEvent : BaseEvent
    {
        public AutoDaubStartEvent()
        {
            type = SlingoEventType.AUTODAUB_START;
        }
    }
}
