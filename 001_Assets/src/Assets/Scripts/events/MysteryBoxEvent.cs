/*
 * Tagged MYSTERY_BOX_EVENT, it pairs a RewardType with an integer Value, and private setters fix
 * both at construction.
 */
namespace com.pellano.slingo.events
{
    public class MysteryBoxEvent : BaseEvent
    {
        public MysteryBoxEvent(RewardType reward, int value)
        {
            type = SlingoEventType.MYSTERY_BOX_EVENT;
            RewardType = reward;
            Value = value;
        }

        public RewardType RewardType { get; private set; }

        public int Value { get; private set; }

    }
}
