/*
 * Event with no payload whose type is SLINGO_BONUS_ANIM_DONE, reported by GetEventType.
 */
namespace com.pellano.slingo.events
{
	public class BonusAnimCompleteEvent : BaseEvent
	{
		public BonusAnimCompleteEvent()
		{
			type = SlingoEventType.SLINGO_BONUS_ANIM_DONE;
		}
	}
}
