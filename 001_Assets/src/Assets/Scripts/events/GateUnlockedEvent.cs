/*
 * Tagged GATE_UNLOCKED, it carries the gate's string id in a public field.
 */
namespace com.pellano.slingo.events
{
    public class GateUnlockedEvent : BaseEvent
    {
        public string gateId;

        public GateUnlockedEvent(string gateId)
        {
            this.gateId = gateId;
            type = SlingoEventType.GATE_UNLOCKED;
        }
    }
}
