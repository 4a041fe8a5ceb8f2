/*
 * An event of type CHEAT that carries the params saying which cheat to run and with what.
 */
namespace com.pellano.slingo.events
{
    public class CheatEvent : BaseEvent
    {
        public CheatEvent(CheatParams cheatParams)
        {
            type = SlingoEventType.CHEAT;
            CheatParams = cheatParams;
        }

        public CheatParams CheatParams { get; private set; }
    }
}
