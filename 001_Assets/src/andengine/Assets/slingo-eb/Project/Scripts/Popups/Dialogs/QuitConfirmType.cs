/// <summary>
/// Three quit-confirmation kinds, numbered 0 to 2 in declaration order.
/// </summary>
public enum QuitConfirmType
{
    GAME,
    LEVEL,
    LEVEL_NO_HEARTS_LOSS
}
