/*
 * A payload-free event tagged REWARD_CLAIM; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class RewardClaimEvent : BaseEvent
    {
        public RewardClaimEvent()
        {
            type = SlingoEventType.REWARD_CLAIM;
        }
    }
}
