/*
 * Event with no payload, tagged BACKGROUND_SCRIM_FADED_IN; receivers identify it only by its type.
 */
namespace com.pellano.slingo.events
{
    public class BackgroundScrimFadedInEvent : BaseEvent
    {
        public BackgroundScrimFadedInEvent()
        {
            type = SlingoEventType.BACKGROUND_SCRIM_FADED_IN;
        }
    }
}
