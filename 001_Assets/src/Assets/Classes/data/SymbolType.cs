/// <summary>
/// What a reel or a matrix cell shows. VOID is "nothing" (a void cell, an inactive reel cheat); the cheats list 1..15.
/// </summary>
public enum SymbolType
{
    SYM_VOID = 0,
    SYM_NUMBER = 1,
    SYM_JOKER = 2,
    SYM_SUPER_JOKER = 3,
    SYM_NEXT_SPIN_JOKER = 4,
    SYM_FRIENDLY_JOKER = 5,
    SYM_ROCKET = 6,
    SYM_COINS = 7,
    SYM_FREE_SPIN = 8,
    SYM_DEVIL = 9,
    SYM_BLOCKER_BREAKER = 10,
    SYM_CUP = 11,
    SYM_POINT_MULTIPLIER = 12,
    SYM_SLINGO_VISION = 13,
    SYM_MYSTERY = 14,
    SYM_BOMB = 15
}
