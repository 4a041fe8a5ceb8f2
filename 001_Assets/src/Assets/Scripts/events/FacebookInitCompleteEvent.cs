/*
 * A payload-free event tagged FACEBOOK_INIT_COMPLETE; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class FacebookInitCompleteEvent : BaseEvent
    {
        public FacebookInitCompleteEvent()
        {
            type = SlingoEventType.FACEBOOK_INIT_COMPLETE;
        }
    }
}
