/// <summary>
/// Two event ids, numbered 0 and 1 in declaration order.
/// </summary>
public enum AdjustEventId
{
	REWARD_VIDEO_IN_GAME,
	REWARD_VIDEO_IN_MAP
}
