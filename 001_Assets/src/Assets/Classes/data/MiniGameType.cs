/// <summary>
/// Mini game kinds, parsed by name from a level's "miniGames"; NONE is none.
/// </summary>
public enum MiniGameType
{
    NONE,
    COINS,
    CUP
}
