/*
 * Tagged FRIEND_JOKER_CREATED, it carries one friend's FbUserInfo in a public field.
 */
namespace com.pellano.slingo.events
{
    public class FriendJokerCreatedEvent : BaseEvent
    {
        public FbUserInfo friendData;

        public FriendJokerCreatedEvent(FbUserInfo data)
        {
            type = SlingoEventType.FRIEND_JOKER_CREATED;
            friendData = data;
        }
    }
}
