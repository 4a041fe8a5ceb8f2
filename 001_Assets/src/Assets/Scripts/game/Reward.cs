/*
 * Declares an empty reward type with only a parameterless constructor and no state.
 */
using com.pellano.slingo.data;

namespace com.pellano.slingo.engine.game
{
    public class Reward
    {
        public Reward()
        {
        }
    }
}
