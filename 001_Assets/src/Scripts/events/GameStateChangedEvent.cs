/*
 * Tagged GAME_STATE_CHANGED, it carries a state's string id, which only the constructor can set.
 */
namespace com.pellano.slingo.events
{
    public class GameStateChangedEvent : BaseEvent
    {

        public GameStateChangedEvent(string stateId)
        {
            type = SlingoEventType.GAME_STATE_CHANGED;
            StateId = stateId;
        }
        public string StateId { get; private set; }

    }
}
