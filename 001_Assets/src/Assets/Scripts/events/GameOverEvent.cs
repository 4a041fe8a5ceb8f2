/*
 * Tagged GAME_OVER, it carries the SlingoGame given at construction; after that, Game can be set
 * only by subclasses.
 */
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.events
{
    public class GameOverEvent : BaseEvent
    {
        public GameOverEvent(SlingoGame game)
        {
            type = SlingoEventType.GAME_OVER;
            Game = game;
        }

        public SlingoGame Game { get; protected set; }
    }
}
