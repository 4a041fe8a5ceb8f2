/// <summary>
/// The ball packs a player can equip before a level (ids sent with the level start).
/// </summary>
public enum BallPackType
{
	EXTRA_BALL = 4
}
