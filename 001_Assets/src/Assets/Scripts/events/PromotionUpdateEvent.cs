/*
 * An event with the same data as PromotionStartEvent but of type PROMOTION_UPDATE, so listeners
 * can tell a later report of the end time from a start.
 */
namespace com.pellano.slingo.events
{
    public class PromotionUpdateEvent : BaseEvent
    {
        public PromotionUpdateEvent(PromotionType promotion, long promotionEndTimeMS)
        {
            type = SlingoEventType.PROMOTION_UPDATE;
            Promotion = promotion;
            PromotionEndTimeMS = promotionEndTimeMS;
        }

        public PromotionType Promotion { get; private set; }
        public long PromotionEndTimeMS { get; private set; }
    }
}
