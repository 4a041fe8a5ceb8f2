namespace DataObjects
{
	/// <summary>The inbox row icon: ItemIcons[(int)icon - 1]; UNKNOWN shows none.</summary>
	public enum InboxIcon
	{
		UNKNOWN,
		HEART,
		COIN
	}
}
