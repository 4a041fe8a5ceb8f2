/// <summary>Where coins awarded during a level came from (sent as awardType).</summary>
public enum CoinAwardType
{
    Unknown,
    REELS,
}
