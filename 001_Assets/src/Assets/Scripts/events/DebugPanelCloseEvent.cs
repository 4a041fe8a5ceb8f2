/*
 * An event that carries nothing but its type, DEBUG_PANEL_CLOSE.
 */
namespace com.pellano.slingo.events
{
    public class DebugPanelCloseEvent : BaseEvent
    {
        public DebugPanelCloseEvent()
        {
            type = SlingoEventType.DEBUG_PANEL_CLOSE;
        }
    }
}
