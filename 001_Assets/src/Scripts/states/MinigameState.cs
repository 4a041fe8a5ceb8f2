using com.pellano.slingo.events;

namespace com.pellano.slingo.states {

    /// <summary>
    /// A minigame started by the spin is playing: wait for it to complete, then daub.
    /// </summary>
    public class MinigameState : BaseState {
        public MinigameState() {
        }

        #region BaseState Implementation

        public override void Enter() {
            EventDispatcher.AddListener(SlingoEventType.MINIGAME_COMPLETE, OnMinigameComplete);
        }

        public override void Exit() {
            EventDispatcher.RemoveListener(SlingoEventType.MINIGAME_COMPLETE, OnMinigameComplete);
        }

        #endregion

        private void OnMinigameComplete(IEvent e) {
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.PRE_DAUB_STATE));
        }
    } // class
} // namespace com.pellano.slingo.states
