/*
 * A payload-free event tagged HIDE_FINAL_SPINS; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class HideFinalSpinsEvent : BaseEvent
    {
        public HideFinalSpinsEvent()
        {
            type = SlingoEventType.HIDE_FINAL_SPINS;
        }
    }
}
