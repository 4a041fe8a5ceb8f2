/*
 * Event with no payload; its constructor tags it ADD_HEART for GetEventType.
 */
namespace com.pellano.slingo.events
{
	public class AddHeartEvent : BaseEvent
	{
		public AddHeartEvent()
		{
			type = SlingoEventType.ADD_HEART;
		}
	}
}
