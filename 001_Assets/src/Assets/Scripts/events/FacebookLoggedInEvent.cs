/*
 * An event tagged FACEBOOK_LOGGED_IN that carries one flag, InitialPermissionsOnly, copied from
 * the constructor argument and still settable afterwards.
 */
namespace com.pellano.slingo.events
{
    public class FacebookLoggedInEvent : BaseEvent
    {
        public FacebookLoggedInEvent(bool basicPermissions)
        {
            InitialPermissionsOnly = basicPermissions;
            type = SlingoEventType.FACEBOOK_LOGGED_IN;
        }

        public bool InitialPermissionsOnly { get; set; }

    }
}
