/*
 * Tagged RESUME_COMPLETE, it carries a Success flag from the constructor; StoreType starts null
 * unless a caller assigns it.
 */
namespace com.pellano.slingo.events
{
    public class ResumeCompleteEvent : BaseEvent
    {
        public ResumeCompleteEvent(bool success)
        {
            Success = success;

            type = SlingoEventType.RESUME_COMPLETE;
        }

        public bool Success { get; set; }

        public string StoreType;
    }
}
