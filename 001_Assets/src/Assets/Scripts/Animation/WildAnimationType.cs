/// <summary>
/// The wow moments. The "playWowMoment" tweak maps integers to these, and a slingo's type is SINGLE_SLINGO
/// (or BOUNCE_SINGLE_SLINGO) plus its slingo count less one: keep the order.
/// </summary>
public enum WildAnimationType
{
	SINGLE_SLINGO,
	DOUBLE_SLINGO,
	TRIPLE_SLINGO,
	QUAD_SLINGO,
	BOUNCE_SINGLE_SLINGO,
	BOUNCE_DOUBLE_SLINGO,
	BOUNCE_TRIPLE_SLINGO,
	BOUNCE_QUAD_SLINGO,
	PATTERN_COMPLETE,
	FULL_CARD,
	SLINGORAMA,
	LETS_SPIN,
	POWERUP_ACTIVATION,
	WIN_MOMENT,
	LOSE_MOMENT
}
