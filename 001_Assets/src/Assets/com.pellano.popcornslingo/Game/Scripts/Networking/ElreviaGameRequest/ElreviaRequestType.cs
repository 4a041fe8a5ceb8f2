/// <summary>Request types of the elrevia/ services; the names go on the wire as operation types.</summary>
public enum ElreviaRequestType
{
    RECORD_AD_VIEW,
    AWARD_INVENTORY,
    CHALLENGE_ACTIVE,
    CHALLENGE_CLAIM_REWARD,
    CHALLENGE_COINS,
    CHALLENGE_END,
    CHALLENGE_LEADERBOARD,
    CHALLENGE_RESULT,
    CHALLENGE_START,
    CHANGE_STATS,
    SERVER_TIME,
    CLAIM_REWARD,
    CLAIM_SHARE,
    COIN_AWARD,
    DEDUCT_INVENTORY,
    CURRENCY_DEBIT,
}
