namespace com.pellano.slingo.data
{
    /// <summary>
    /// SLINGO: a full line of the matrix (row, column, diagonal). OBJECTIVE: any other shape a level asks for.
    /// </summary>
    public enum PatternType
    {
        /// <summary>
        /// SLINGO is member 0 and therefore the default value.
        /// </summary>
        SLINGO,
        OBJECTIVE
    }
}
