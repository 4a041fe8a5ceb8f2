/// <summary>
/// Which cup of the joker cup minigame hides the ball.
/// </summary>
public enum BallPosition
{
	LEFT,
	CENTER,
	RIGHT
}
