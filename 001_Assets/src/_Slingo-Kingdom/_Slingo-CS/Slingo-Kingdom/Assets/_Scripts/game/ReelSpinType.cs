/// <summary>
/// How the reels spin: a regular spin, a Slingorama (bonus) spin, or a Reel Blitz respin of the used reels.
/// </summary>
public enum ReelSpinType
{
	NORMAL,
	BONUS,
	RESPIN
}
