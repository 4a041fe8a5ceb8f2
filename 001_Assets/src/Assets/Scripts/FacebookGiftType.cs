/// <summary>Gifts sent back through Facebook app requests (the values of Gift's constants).</summary>
public static class FacebookGiftType
{
	public const int HEART = Gift.HEARTS;
	public const int KEY = Gift.COINS;
	public const int GATE_KEY = Gift.UNLOCK;
}
