/*
 * Every event reports its SlingoEventType, and Callback is the handler signature for one IEvent.
 */
namespace com.pellano.slingo.events
{
    public interface IEvent
    {
        SlingoEventType GetEventType();
    }

    public delegate void Callback(IEvent evt);
}
