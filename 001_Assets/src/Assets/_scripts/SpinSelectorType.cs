/// <summary>
/// The extra spin packs offered in the powerup store (a store item's description).
/// </summary>
public enum SpinSelectorType
{
	EXTRA_SPINS_4
}
