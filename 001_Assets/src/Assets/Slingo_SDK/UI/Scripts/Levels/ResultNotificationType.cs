/// <summary>
/// Kinds of level result notification: new level, new high score, completed challenge.
/// </summary>
public enum ResultNotificationType
{
    NEW_LEVEL,
    NEW_HIGHSCORE,
    CHALLENGE_COMPLETED
}
