/// <summary>Request types of the slingo/ services; the names go on the wire as operation types.</summary>
public enum SlingoRequestType
{
    GIFT,
    INITIATE,
    LEVEL_CONFIG,
    LEVEL_END,
    LEADERBOARD,
    LEVEL_START,
    PURCHASE_NONPREMIUM,
    PLAYER_AD_STATUS,
    DEV_CHEATS,
    FETCH_PLAYER_DATA,
    FRIEND_DATA,
    GAME_CONFIG,
    GATE_UNLOCK,
    STORE_LIST,
    TRACK_PURCHASE,
}
