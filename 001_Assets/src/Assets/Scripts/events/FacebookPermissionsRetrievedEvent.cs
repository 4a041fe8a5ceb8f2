/*
 * Tagged FACEBOOK_PERMISSIONS_RETRIEVED, it carries an FbUserInfo in UserInfo, a property that any
 * caller can still set.
 */
namespace com.pellano.slingo.events
{
    public class FacebookPermissionsRetrievedEvent : BaseEvent
    {
        public FacebookPermissionsRetrievedEvent(FbUserInfo info)
        {
            UserInfo = info;
            type = SlingoEventType.FACEBOOK_PERMISSIONS_RETRIEVED;
        }

        public FbUserInfo UserInfo { get; set; }
    }
}
