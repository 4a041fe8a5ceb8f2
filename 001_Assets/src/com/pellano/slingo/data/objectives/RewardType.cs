/// <summary>
/// Two reward kinds; with no explicit values, REW_COINS is 0 and REW_SPINNERS 1.
/// </summary>
public enum RewardType
{
    REW_COINS,
    REW_SPINNERS
}
