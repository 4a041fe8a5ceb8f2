/*
 * A payload-free event tagged REWARD_CLAIM_CANCELED; the constructor only sets its type.
 */
namespace com.pellano.slingo.events
{
    public class RewardClaimCanceledEvent : BaseEvent
    {
        public RewardClaimCanceledEvent()
        {
            type = SlingoEventType.REWARD_CLAIM_CANCELED;
        }
    }
}
