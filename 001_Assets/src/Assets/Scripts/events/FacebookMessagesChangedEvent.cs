/*
 * An internal, payload-free event tagged FACEBOOK_MESSAGES_CHANGED; the constructor only sets its
 * type.
 */
namespace com.pellano.slingo.events
{
    internal class FacebookMessagesChangedEvent : BaseEvent
    {
        public FacebookMessagesChangedEvent()
        {
            type = SlingoEventType.FACEBOOK_MESSAGES_CHANGED;
        }
    }
}
