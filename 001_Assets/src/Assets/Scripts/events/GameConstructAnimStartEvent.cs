/*
 * A payload-free event tagged GAME_CONSTRUCT_ANIM_START_EVENT; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
	public class GameConstructAnimStartEvent: BaseEvent
	{
		public GameConstructAnimStartEvent() {
			type = SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT;
		}
	}
}
