/// <summary>
/// Platform name strings. Only AMAZON is const, so it alone can be a switch case label.
/// </summary>
public class Platform
{
	public static readonly string IOS = "iOS";
	public static readonly string ANDROID = "Android";
	public const string AMAZON = "Amazon";
}
