/*
 * Event with no payload, tagged AUTODAUB_COMPLETE so listeners can tell it apart.
 */
namespace com.pellano.slingo.events
{
    public class AutoDaubCompleteEvent : BaseEvent
    {
        public AutoDaubCompleteEvent()
        {
            type = SlingoEventType.AUTODAUB_COMPLETE;
        }
    }
}
