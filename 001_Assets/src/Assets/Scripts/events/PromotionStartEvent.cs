/*
 * An event of type PROMOTION_START that carries the promotion and its end time in milliseconds.
 * The constructor sets both, and receivers can only read them.
 */
namespace com.pellano.slingo.events
{
    public class PromotionStartEvent : BaseEvent
    {
        public PromotionStartEvent(PromotionType promotion, long promotionEndTimeMS)
        {
            type = SlingoEventType.PROMOTION_START;
            Promotion = promotion;
            PromotionEndTimeMS = promotionEndTimeMS;
        }

        public PromotionType Promotion { get; private set; }
        public long PromotionEndTimeMS { get; private set; }
    }
}
