/*
 * A payload-free request event tagged REQUEST_INVENTORY_LOCAL; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class RequestInventoryLocalEvent : BaseEvent
    {

        public RequestInventoryLocalEvent()
        {
            type = SlingoEventType.REQUEST_INVENTORY_LOCAL;
        }
    }
}
