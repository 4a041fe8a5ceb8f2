/// <summary>
/// A fixed set of rewarded-ad placements. The private constructor allows only these three static
/// instances, so they compare by reference, and ToString returns each placement's name string.
/// </summary>
public sealed class RewardAdPlacementType
{
	public static readonly RewardAdPlacementType LAST_SPINS = new RewardAdPlacementType(1, "Extra_Spin");
	public static readonly RewardAdPlacementType COIN_STORE = new RewardAdPlacementType(2, "DefaultRewardedVideo");
	public static readonly RewardAdPlacementType FREE_PUP = new RewardAdPlacementType(3, "SwrveFreePowerupMsg");

	private readonly string name;
	private readonly int value;

	private RewardAdPlacementType(int value, string name)
	{
		this.name = name;
		this.value = value;
	}

	public override string ToString()
	{
		return name;
	}
}
