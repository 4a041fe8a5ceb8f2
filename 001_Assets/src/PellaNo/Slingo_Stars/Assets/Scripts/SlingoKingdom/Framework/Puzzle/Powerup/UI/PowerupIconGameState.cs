/// <summary>
/// The state of an in-game powerup icon.
/// </summary>
public enum PowerupIconGameState
{
	/// <summary>
	/// IDLE is member 0, so a new icon state starts as IDLE.
	/// </summary>
	IDLE,
	ACTIVE_CLICKABLE,
	ACTIVE_NON_CLICKABLE,
	ACTIVE_NON_CLICKABLE_DISABLED,
	DISABLED
}
