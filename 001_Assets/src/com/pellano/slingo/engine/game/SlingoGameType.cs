/*
 * The four Slingo game kinds, numbered 0 to 3 in declaration order.
 */
namespace com.pellano.slingo.engine.game
{
    public enum SlingoGameType
    {
        CLASSIC,
        CASCADE,
        CLASSIC_BONUS,
        CHARS_CHALLENGE
    }
}
