/*
 * Carries a read-only collection of friend user info under SERVER_FRIEND_DATA_RETRIEVED, storing
 * the caller's reference without copying it.
 */
using System.Collections.ObjectModel;

namespace com.pellano.slingo.events
{
    public class ServerFriendDataRetrievedEvent : BaseEvent
    {
        public ReadOnlyCollection<FbUserInfo> friendData;

        public ServerFriendDataRetrievedEvent(ReadOnlyCollection<FbUserInfo> data)
        {
            type = SlingoEventType.SERVER_FRIEND_DATA_RETRIEVED;
            friendData = data;
        }
    }
}
