/// <summary>
/// Power-up store identifiers, one for the map and one for in-game use.
/// </summary>
public class Stores
{
	public const string POWERUP_MAP = "power_up_store_mobile_map";
	public const string POWERUP_GAME = "power_up_store_mobile_game";
}
