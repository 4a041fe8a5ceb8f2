/*
 * A payload-free event tagged FACEBOOK_INIT_FAIL; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class FacebookInitFailEvent : BaseEvent
	{

		public FacebookInitFailEvent()
		{

			type = SlingoEventType.FACEBOOK_INIT_FAIL;

		}

	}
}
