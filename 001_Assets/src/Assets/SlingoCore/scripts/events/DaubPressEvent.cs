/*
 * Event tagged DAUB_PRESS that carries a grid position, copied in because Vector2 is a value type.
 */
using UnityEngine;

namespace com.pellano.slingo.events
{
	public class DaubPressEvent : BaseEvent
	{
		public Vector2 gridPosition;

		public DaubPressEvent (Vector2 gridPosition)
		{
			type = SlingoEventType.DAUB_PRESS;
			this.gridPosition = gridPosition;
		}
	}
}
