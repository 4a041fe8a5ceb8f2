/*
 * While active, this powerup disables the spin button, turns on the matrix vision flag and moves
 * the game into DaubState, remembering the state it came from. End restores game state and
 * consumes an instance. Cancel restores game state, returns to the remembered state and clears it,
 * without consuming an instance.
 */
using com.pellano.slingo.events;

namespace com.pellano.slingo.data.powerups {
    [System.Serializable]
    public class SuperJoker : Powerup {
        public override PowerupType Type { get { return PowerupType.PUP_SUPER_JOKER; } }

        /// <summary>
        /// Set in Begin and cleared to empty by Cancel; End leaves it untouched.
        /// </summary>
        private string gameStateBeforeBegin;

        public SuperJoker() {

        }

        public override void Begin() {
            base.Begin();
            AudioManager.instance.Play("GSKPwrupSuperJokerSelect");
            UIManager.instance.spinBtn.IsEnabled = false;
            UIManager.instance.matrixController.isSlingoVision = true;

            // Grab the game state before we begin, so a cancel can go back to it.
            this.gameStateBeforeBegin = SlingoKingdom.instance.GameStateMachine.CurrentStateId;

            // Switch to the daub state if not already there
            if (!(SlingoKingdom.instance.GameStateMachine.CurrentState is states.DaubState)) {
                // Requested through the event dispatcher; when already in DaubState no event is
                // raised.
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent("DaubState"));
            }
            
            UIManager.instance.matrixController.UpdateMatrix();
        }

        public override void End() {
            active = false;
            this.RestoreSlingoGameState();
            UIManager.instance.matrixController.UpdateMatrix();
            this.ConsumeInstance();
            base.End();
        }

        public override void Cancel() {
            active = false;
            this.RestoreSlingoGameState();
            UIManager.instance.matrixController.UpdateMatrix();
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent(this.gameStateBeforeBegin));
            this.gameStateBeforeBegin = string.Empty;
            base.Cancel();
        }
    }
}
