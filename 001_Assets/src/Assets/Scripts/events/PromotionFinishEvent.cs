/*
 * An event of type PROMOTION_FINISH that names its promotion. Unlike the start and update events,
 * it carries no end time.
 */
namespace com.pellano.slingo.events
{
    public class PromotionFinishEvent : BaseEvent
    {
        public PromotionFinishEvent(PromotionType promotion)
        {
            type = SlingoEventType.PROMOTION_FINISH;
            Promotion = promotion;
        }

        public PromotionType Promotion { get; private set; }
    }
}
