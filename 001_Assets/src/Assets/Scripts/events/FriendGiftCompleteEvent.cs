/*
 * Tagged FRIEND_GIFT_COMPLETE, it carries the given list of strings in the public friends field,
 * held by reference.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.events
{
    public class FriendGiftCompleteEvent : BaseEvent
    {
        public List<string> friends;

        public FriendGiftCompleteEvent(List<string> friends)
        {
            type = SlingoEventType.FRIEND_GIFT_COMPLETE;
            this.friends = friends;
        }
    }
}
