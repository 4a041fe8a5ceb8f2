/// <summary>
/// Immutable weighted entry: a reward type, an int Value and a Weight, all set only by the
/// constructor.
/// </summary>
public class MysteryBoxOutcome
{
    public MysteryBoxOutcome(RewardType rewardType, int value, int weight)
    {
        RewardType = rewardType;
        Value = value;
        Weight = weight;
    }

    public RewardType RewardType { get; private set; }

    public int Value { get; private set; }

    public int Weight { get; private set;}
}
