/// <summary>
/// What a score objective of the objective indicator stands for: the next ringo (star), the player's high score, a friend's score.
/// </summary>
public enum ScoreObjectiveType
{
	/// <summary>
	/// Ringo is member 0, so it is the default value of a ScoreObjectiveType field.
	/// </summary>
	Ringo,
	HighScore,
	Friend
}
