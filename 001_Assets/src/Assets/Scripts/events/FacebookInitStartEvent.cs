/*
 * A payload-free event tagged FACEBOOK_INIT_START; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class FacebookInitStartEvent : BaseEvent
    {
        public FacebookInitStartEvent()
        {
            type = SlingoEventType.FACEBOOK_INIT_START;
        }
    }
}
