/*
 * Event with no payload; its constructor tags it CLOUD_REVEALED for GetEventType.
 */
namespace com.pellano.slingo.events
{
	public class CloudRevealedEvent : BaseEvent
	{
		public CloudRevealedEvent()
		{
			type = SlingoEventType.CLOUD_REVEALED;
		}
	}
}
