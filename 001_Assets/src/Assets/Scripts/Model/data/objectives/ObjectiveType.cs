/*
 * Kinds of level objective: reaching a score, completing a pattern, or earning a number of
 * slingos.
 */
namespace com.pellano.slingo.data.objectives
{
    public enum ObjectiveType
    {
        POINTS,
        PATTERN,
        SLINGOS
    }
}
