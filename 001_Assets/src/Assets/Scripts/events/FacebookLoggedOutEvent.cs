/*
 * A payload-free event tagged FACEBOOK_LOGGED_OUT; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class FacebookLoggedOutEvent : BaseEvent
    {

        public FacebookLoggedOutEvent()
        {

            type = SlingoEventType.FACEBOOK_LOGGED_OUT;

        }

    }
}
