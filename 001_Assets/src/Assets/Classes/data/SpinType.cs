/// <summary>
/// Where a spin comes from: the level's own balls (and free spins won on the reels), extra spins owned by the player,
/// or final spins bought with gold (played on the gold reels).
/// </summary>
public enum SpinType
{
    REGULAR,
    EXTRA_COIN,
    EXTRA_PREMIUM
}
