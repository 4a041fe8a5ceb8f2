/// <summary>
/// The outcome a mini game ends with: a win, a loss or a skip.
/// </summary>
public enum MiniGameResult
{
    WIN,
    LOSE,
    SKIP
}
