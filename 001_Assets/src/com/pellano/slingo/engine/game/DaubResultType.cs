namespace com.pellano.slingo.engine.game
{
    /// <summary>
    /// DAUB_FAIL: nothing daubed. DAUB_NORMAL: the cell was daubed. DAUB_BLOCKER: the daub hit the cell's blocker instead.
    /// </summary>
    public enum DaubResultType
    {
        /// <summary>
        /// DAUB_FAIL is 0, the value of an unset DaubResultType.
        /// </summary>
        DAUB_FAIL,
        DAUB_NORMAL,
        DAUB_BLOCKER
    }
}
