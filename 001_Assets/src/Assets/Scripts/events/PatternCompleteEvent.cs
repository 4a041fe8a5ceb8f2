/*
 * A payload-free event tagged PATTERN_COMPLETE; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class PatternCompleteEvent: BaseEvent
	{
		public PatternCompleteEvent() {
			type = SlingoEventType.PATTERN_COMPLETE;
		}
	}
}
