/*
 * Carries a read-only collection of friend user info under the FACEBOOK_FRIEND_DATA_RETRIEVED type
 * tag, keeping the caller's reference rather than a copy.
 */
using System.Collections.ObjectModel;

namespace com.pellano.slingo.events
{
    public class FacebookFriendDataRetrievedEvent : BaseEvent
    {
        public ReadOnlyCollection<FbUserInfo> friendData;

        public FacebookFriendDataRetrievedEvent(ReadOnlyCollection<FbUserInfo> data)
        {
            type = SlingoEventType.FACEBOOK_FRIEND_DATA_RETRIEVED;
            friendData = data;
        }
    }
}
