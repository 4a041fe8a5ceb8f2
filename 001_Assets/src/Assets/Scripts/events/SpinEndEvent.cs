/*
 * Tagged SPIN_END, it pairs a SpinType with its SpinResultData; both are set once in the
 * constructor, and only subclasses may change them later.
 */
using com.pellano.slingo.data;

namespace com.pellano.slingo.events
{
    public class SpinEndEvent : BaseEvent
    {
        public SpinEndEvent(SpinType spinType, SpinResultData spinResult)
        {
            type = SlingoEventType.SPIN_END;
            SpinType = spinType;
            SpinResult = spinResult;
        }

        public SpinResultData SpinResult { get; protected set; }
        
        public SpinType SpinType { get; protected set; }

    }
}
