/*
 * Tagged REWARD_VIDEO_AVAILABILITY_CHANGED, it carries VideoAvailable, which is fixed at
 * construction and can be changed afterwards only by subclasses.
 */
namespace com.pellano.slingo.events
{
    public class RewardVideoAvailabilityChangedEvent : BaseEvent
    {
        public RewardVideoAvailabilityChangedEvent(bool available)
        {
            type = SlingoEventType.REWARD_VIDEO_AVAILABILITY_CHANGED;
            VideoAvailable = available;
        }

        public bool VideoAvailable { get; protected set; }
    }
}
