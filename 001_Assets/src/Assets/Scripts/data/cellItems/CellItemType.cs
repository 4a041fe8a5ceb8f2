/// <summary>
/// The items a matrix cell can hold: rewards (REW_*, MYSTERY, BOMB) and blockers (BLK_*, one kind per map theme).
/// </summary>
public enum CellItemType
{
    REW_NONE,
    REW_COINS,
    REW_FREE_SPINS,
    MYSTERY,
    BOMB,
    BLK_ICE,
    BLK_WOOD,
    BLK_GRASS,
    BLK_VINES,
    BLK_SWAMP,
    BLK_HAY_STACK,
    BLK_VOLCANIC_ROCK,
    BLK_COBBLESTONE,
    BLK_DINO_EGG,
    BLK_SLINGO_ROCK,
    BLK_JELLY,
    BLK_GELATO_ALPS,
    BLK_BOULDER
}
