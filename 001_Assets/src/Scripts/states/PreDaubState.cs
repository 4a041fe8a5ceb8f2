using com.pellano.slingo.events;

namespace com.pellano.slingo.states {

    /// <summary>
    /// After the reels (and any devilkin flips or minigame): weighs which reels can still daub, then daubs or moves on.
    /// </summary>
    public class PreDaubState : BaseState {
        public PreDaubState() {
        }

        #region BaseState Implementation

        public override void Enter() {
            UIManager.instance.reelSetController.ReevaluateDaubable();
            UIManager.instance.matrixController.UpdateMatrix();

            string nextState = UIManager.instance.reelSetController.HasUseableReelItem() ? GameState.DAUB_STATE : GameState.POST_DAUB_STATE;
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent(nextState));
        }

        #endregion
    } // class
} // namespace com.pellano.slingo.states
