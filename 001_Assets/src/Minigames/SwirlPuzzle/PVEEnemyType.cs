/// <summary>
/// The opponent of a player-versus-enemy race.
/// </summary>
public enum PVEEnemyType
{
	/// <summary>
	/// DEVIL is member 0 and therefore the default value.
	/// </summary>
	DEVIL,
	KING,
	DEVILKIN
}
