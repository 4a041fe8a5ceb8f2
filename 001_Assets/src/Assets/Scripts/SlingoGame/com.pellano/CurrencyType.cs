/// <summary>The player's currencies; the names are the server's currency keys.</summary>
public enum CurrencyType
{
    NONE,
    COINS,
    PREMIUM_GOLD,
    HEARTS,
    RINGOS,
}
