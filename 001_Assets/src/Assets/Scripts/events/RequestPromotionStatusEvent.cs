namespace com.pellano.slingo.events
{
    /// Asks PromotionModule to announce the current state of a promotion (PROMOTION_UPDATE while it runs).
    public class RequestPromotionStatusEvent : BaseEvent
    {
        public RequestPromotionStatusEvent(PromotionType promotion)
        {
            type = SlingoEventType.REQUEST_PROMOTION_STATUS;
            Promotion = promotion;
        }

        public PromotionType Promotion { get; private set; }
    }
}
