/*
 * Event with no payload; its constructor tags it CELL_FLIP_COMPLETE for GetEventType.
 */
namespace com.pellano.slingo.events
{
	public class CellFlipCompleteEvent : BaseEvent
	{
		public CellFlipCompleteEvent()
		{
			type = SlingoEventType.CELL_FLIP_COMPLETE;
		}
	}
}
