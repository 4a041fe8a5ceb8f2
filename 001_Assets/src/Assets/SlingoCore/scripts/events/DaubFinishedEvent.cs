/*
 * Event with no payload; its constructor tags it DAUB_FINISHED for GetEventType.
 */
namespace com.pellano.slingo.events
{
    public class DaubFinishedEvent : BaseEvent
    {
        public DaubFinishedEvent()
        {
            type = SlingoEventType.DAUB_FINISHED;
        }
    }
}
