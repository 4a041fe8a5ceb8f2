/// <summary>
/// The state of a powerup icon's background orb (its name goes to the orb's sprite loader).
/// </summary>
public enum PowerupBgStateType
{
	ENABLED
}
