/*
 * A payload-free event tagged SHOW_FINAL_SPINS; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class ShowFinalSpinsEvent : BaseEvent
    {
        public ShowFinalSpinsEvent()
        {
            type = SlingoEventType.SHOW_FINAL_SPINS;
        }
    }
}
