/*
 * Carries inbox messages tagged FACEBOOK_MESSAGES_RETRIEVED; the constructor replaces the initial
 * empty list, so passing null leaves InboxMessages null.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    internal class FacebookMessagesRetrievedEvent : BaseEvent
    {
        public List<InboxMessageData> InboxMessages = new List<InboxMessageData>();

        public FacebookMessagesRetrievedEvent(List<InboxMessageData> messages)
        {
            type = SlingoEventType.FACEBOOK_MESSAGES_RETRIEVED;
            InboxMessages = messages;
        }
    }
}
