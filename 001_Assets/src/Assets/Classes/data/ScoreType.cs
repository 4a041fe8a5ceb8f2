namespace com.pellano.slingo.data
{
    /// <summary>
    /// The kinds of points in ScoringData (the "Scores" of the config).
    /// </summary>
    public enum ScoreType
    {
        DAUB,
        SLINGO,
        PATTERN,
        PATTERN_BONUS,
        FULL_CARD,
        COIN_COLLECT,
        FREE_SPIN_COLLECT,
        BALL_EXPLODE
    }
}
