/// <summary>Gift ids as the inbox and gift dialogs name them (the values of Gift's constants).</summary>
public static class GiftType
{
	public const int HEART = Gift.HEARTS;
	public const int SPIN = Gift.SPINS;
	public const int PowerUpUnlock = Gift.ITEMS;
	public const int COIN = Gift.COINS;
	public const int COINS = Gift.COINS;
	public const int UNLOCK_GATE = Gift.UNLOCK;
	public const int UNLOCK_GATE_REQUEST = Gift.UNLOCK_REQUEST;
	public const int GATE_UNLOCK_ASSIST = Gift.UNLOCK_REQUEST;
	public const int HEART_REQUEST = Gift.HEARTS_REQUEST;
}
