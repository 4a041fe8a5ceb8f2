/*
 * Event tagged DAUB that carries a grid position. Vector2 is a struct, so the event holds its own
 * copy.
 */
using UnityEngine;

namespace com.pellano.slingo.events
{
    public class DaubEvent : BaseEvent
    {
        public Vector2 gridPosition;

        public DaubEvent(Vector2 gridPosition)
        {
            type = SlingoEventType.DAUB;
            this.gridPosition = gridPosition;
        }
    }
}
