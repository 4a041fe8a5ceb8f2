/*
 * Which cheat a CheatParams describes; each value has its own CheatParams subclass.
 */
namespace com.pellano.slingo.events
{
    public enum CheatType
    {
        TOGGLE_MENU,
        ADD_INVENTORY,
        USE_SPINNER,
        PROMOTION_START,
        PROMOTION_END
    }
}
