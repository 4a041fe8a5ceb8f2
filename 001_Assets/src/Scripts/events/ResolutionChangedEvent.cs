/*
 * A payload-free event tagged RESOLUTION_CHANGED; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class ResolutionChangedEvent : BaseEvent
	{

		public ResolutionChangedEvent()
		{
			type = SlingoEventType.RESOLUTION_CHANGED;
		}
	}
}
