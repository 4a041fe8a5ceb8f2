/*
 * Kinds of change a request can apply to a player stat.
 */
namespace com.pellano.network.request
{
    public enum PlayerStatChangeType
    {
        PLAYERSTAT_CHANGE,
        PLAYERSTAT_INCREMENT,
        PLAYERSTAT_DECREMENT,
        PLAYERSTAT_REMOVE,
    }
}
