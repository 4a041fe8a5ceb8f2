/*
 * Event tagged CURRENT_LEVEL_CHANGED that carries the id string passed to its constructor.
 */
namespace com.pellano.slingo.events
{
	public class CurrentLevelChangedEvent : BaseEvent
	{
		public string id;

		public CurrentLevelChangedEvent(string id)
		{
			type = SlingoEventType.CURRENT_LEVEL_CHANGED;
			this.id = id;
		}
	}
}
