public class ClaimType
{
	public const string COINS = "COINS";
	public const string HEARTS = "HEARTS";
	public const string PREMIUM_GOLD = "PREMIUM_GOLD";

	// Powerups
	public const string PUP_AUTO_DAUB = "PUP_AUTO_DAUB";
	public const string PUP_BLOCKER_BREAKER = "PUP_BLOCKER_BREAKER";
	public const string PUP_NEXT_SPIN_JOKER = "PUP_NEXT_SPIN_JOKER";
	public const string PUP_POINT_MULTIPLIER = "PUP_POINT_MULTIPLIER";
	public const string PUP_PREMIUM_VISION = "PUP_PREMIUM_VISION";
	public const string PUP_REEL_SPIN = "PUP_REEL_SPIN";
	public const string PUP_SUPER_JOKER = "PUP_SUPER_JOKER";

	// Check the string against the powerup ClaimTypes. If it matches
	// one of them, that string is a Powerup so return true
	public static bool IsAPowerup(string claimType)
	{
		var isPowerup = false;
		switch (claimType)
		{
			case PUP_AUTO_DAUB:
		    case PUP_BLOCKER_BREAKER:
		    case PUP_NEXT_SPIN_JOKER:
		    case PUP_POINT_MULTIPLIER:
		    case PUP_PREMIUM_VISION:
		    case PUP_REEL_SPIN:
		    case PUP_SUPER_JOKER:
			isPowerup = true;
				break;
		}
		return isPowerup;
	}
}
