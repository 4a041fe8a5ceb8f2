/*
 * Tagged CHANGE_GAME_STATE, it carries a state's string id, which only the constructor can set.
 */
namespace com.pellano.slingo.events
{
    public class ChangeGameStateEvent : BaseEvent
    {

        public ChangeGameStateEvent(string stateId)
        {
            type = SlingoEventType.CHANGE_GAME_STATE;
            StateId = stateId;
        }
        public string StateId { get; private set; }

    }
}
