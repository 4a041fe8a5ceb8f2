/*
 * Tagged INTERNET_CONNECTION_CHANGE, it reports connectivity through isOnline, which is copied
 * from the constructor argument.
 */
namespace com.pellano.slingo.events
{
    public class InternetConnectionChangeEvent : BaseEvent
    {
        public bool isOnline;

        public InternetConnectionChangeEvent(bool online)
        {
            type = SlingoEventType.INTERNET_CONNECTION_CHANGE;
            isOnline = online;
        }
    }
}
