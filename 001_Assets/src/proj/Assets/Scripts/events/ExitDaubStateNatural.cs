/*
 * A payload-free event tagged EXIT_DAUB_STATE_NATURAL; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class ExitDaubStateNatural : BaseEvent
    {
        public ExitDaubStateNatural()
        {
            type = SlingoEventType.EXIT_DAUB_STATE_NATURAL;
        }
    }
}
