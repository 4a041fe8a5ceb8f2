/*
 * Tagged SPIN, it carries only the SpinType, which afterwards only subclasses can set.
 */
namespace com.pellano.slingo.events
{
    public class SpinEvent : BaseEvent
    {
        public SpinEvent(SpinType spinType)
        {
            type = SlingoEventType.SPIN;
            SpinType = spinType;
        }
        public SpinType SpinType { get; protected set; }
    }
}
