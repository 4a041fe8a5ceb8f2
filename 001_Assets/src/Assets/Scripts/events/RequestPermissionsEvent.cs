/*
 * Tagged REQUEST_FACEBOOK_PERMISSIONS, it carries the requested permission as a plain string in
 * the settable PermissionType property.
 */
namespace com.pellano.slingo.events
{
    public class RequestPermissionsEvent : BaseEvent
    {
        public RequestPermissionsEvent(string facebookPermission)
        {
            PermissionType = facebookPermission;
            type = SlingoEventType.REQUEST_FACEBOOK_PERMISSIONS;
        }

        public string PermissionType { get; set; }
    }
}
