/// <summary>
/// Screen aspect ratios; INVALID is the zero value, so an unset AspectType reads as INVALID.
/// </summary>
public enum AspectType
{
	INVALID,
	ASPECT_3_2,
	ASPECT_4_3,
	ASPECT_5_3,
	ASPECT_16_9,
	ASPECT_8_5
}
