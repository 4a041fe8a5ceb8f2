/// <summary>
/// The mood of the PvE opponent (its name goes to the opponent's sprite loader).
/// </summary>
public enum PVEEnemyState
{
	HAPPY,
	ANGRY
}
