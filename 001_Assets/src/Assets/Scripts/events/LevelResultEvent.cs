/*
 * Tagged LEVEL_RESULT, it wraps a LevelResult that only the constructor can set, because the
 * setter is private.
 */
using com.pellano.slingo.data;

namespace com.pellano.slingo.events
{
    public class LevelResultEvent : BaseEvent
    {
        public LevelResultEvent(LevelResult result)
        {
            type = SlingoEventType.LEVEL_RESULT;
            Result = result;
        }

        public LevelResult Result { get; private set; }
    }
}
