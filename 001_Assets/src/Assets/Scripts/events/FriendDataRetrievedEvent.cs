/*
 * Carries a read-only collection of friend user info under the FRIEND_DATA_RETRIEVED type tag,
 * keeping the caller's reference.
 */
using System.Collections.ObjectModel;

namespace com.pellano.slingo.events
{
    public class FriendDataRetrievedEvent : BaseEvent
    {
        public ReadOnlyCollection<FbUserInfo> friendData;

        public FriendDataRetrievedEvent(ReadOnlyCollection<FbUserInfo> data)
        {
            type = SlingoEventType.FRIEND_DATA_RETRIEVED;
            friendData = data;
        }
    }
}
