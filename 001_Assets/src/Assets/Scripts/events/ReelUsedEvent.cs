/*
 * Tagged REEL_USED, it carries the ReelItem passed in, and the property stays publicly settable.
 */
namespace com.pellano.slingo.events
{
    public class ReelUsedEvent : BaseEvent
    {
        public ReelUsedEvent(ReelItem reelItem)
        {
            type = SlingoEventType.REEL_USED;
            ReelItem = reelItem;
        }

        public ReelItem ReelItem { get; set; }
    }
}
