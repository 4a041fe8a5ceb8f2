namespace com.pellano.slingo.data
{
    /// <summary>How a gate on the map is unlocked.</summary>
    public enum GateType
    {
        AUTO,
        FRIENDS,
        PREMIUM_CURRENCY,
        RINGOS,
        TUTORIAL,
    }
}
