namespace com.pellano.slingo.engine.game
{
    /// <summary>
    /// The matrix types of the level config ("matrix.type"): 1 classic, 2 cascade.
    /// </summary>
    public enum MatrixType
    {
        /// <summary>
        /// No member is 0, so an unset MatrixType field holds 0 and matches neither type.
        /// </summary>
        CLASSIC = 1,
        CASCADE = 2
    }
}
