/*
 * A payload-free event tagged MATRIX_DECONSTRUCT_ANIM_COMPLETE; the constructor only sets its
 * type.
 */
namespace com.pellano.slingo.events
{
	public class MatrixDeconstructCompleteEvent: BaseEvent
	{
		public MatrixDeconstructCompleteEvent() {
			type = SlingoEventType.MATRIX_DECONSTRUCT_ANIM_COMPLETE;
		}
	}
}
