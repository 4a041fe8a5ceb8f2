/// <summary>
/// The powerups. The values are their order in the debug panels (InventoryPanel skips 8, PUP_LOCKED).
/// </summary>
public enum PowerupType
{
    PUP_NONE = 0,
    PUP_SUPER_JOKER = 1,
    PUP_BLOCKER_BREAKER = 2,
    PUP_SLINGO_VISION = 3,
    PUP_POINT_MULTIPLIER = 4,
    PUP_NEXT_SPIN_JOKER = 5,
    PUP_MINIGAME_BLOCKER = 6,
    PUP_DEVILKIN_ZAPPER = 7,
    PUP_LOCKED = 8,
    PUP_FIREWORKS_BOX = 9,
    PUP_REEL_SPIN = 10,
    PUP_PREMIUM_VISION = 11,
    PUP_FIREWORKS_BOX_PREMIUM = 12,
    PUP_AUTO_DAUB = 13,
    PUP_EXTRA_PLAY = 14
}
