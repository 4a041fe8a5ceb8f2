/*
 * A payload-free event tagged FACEBOOK_LOGIN_FAIL; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class FacebookLogInFailEvent : BaseEvent
	{
		public FacebookLogInFailEvent()
		{
			type = SlingoEventType.FACEBOOK_LOGIN_FAIL;
		}
	}
}
