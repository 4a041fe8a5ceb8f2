/*
 * A payload-free event tagged FULL_CARD; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class FullCardEvent : BaseEvent
    {
        public FullCardEvent()
        {
            type = SlingoEventType.FULL_CARD;
        }
    }
}
