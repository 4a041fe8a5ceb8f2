/*
 * A payload-free event tagged SHOW_AD; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class ShowAdEvent : BaseEvent
	{
		public ShowAdEvent()
		{
			type = SlingoEventType.SHOW_AD;
		}
	}
}
