/// <summary>
/// What a collected reward flying to the top bar is.
/// </summary>
public enum CollectRewardType
{
	/// <summary>
	/// None is member 0 and therefore the default value.
	/// </summary>
	None,
	Coin,
	Spinner
}
