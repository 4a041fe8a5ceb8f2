namespace com.pellano.slingo.data
{
	/// <summary>An inbox message's gift id (the values of Gift's constants).</summary>
	public enum InboxMessageType
	{
		HEART = Gift.HEARTS,
		KEY = Gift.COINS,
		GATE_KEY = Gift.UNLOCK,
		GATE_KEY_REQUEST = Gift.UNLOCK_REQUEST,
		HEART_REQUEST = Gift.HEARTS_REQUEST
	}
}
