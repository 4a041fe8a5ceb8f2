using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.data.powerups;

namespace com.pellano.slingo.states {

    /// <summary>
    /// After a daub: reports the slingos, patterns and full card it made; when no reel can daub any more the spin's
    /// daubs are over (ExitDaubStateNatural, devilkins move). Then the next daub, the bonus game, a cascade, a Reel Blitz
    /// respin, the next spin, the final spins offer or the result.
    /// </summary>
    public class PostDaubState : BaseState {
        private static DaubResult reportedResult;

        public PostDaubState() {
        }

        #region BaseState Implementation

        public override void Enter() {
            SlingoGame game = SlingoKingdom.instance.currentGame;
            UIManager ui = UIManager.instance;
            DaubResult result = ui.matrixController.LastDaubResult;
            bool madeSlingos = false;

            if(result != null && result != reportedResult) {
                reportedResult = result;
                madeSlingos = result.NumSlingos > 0;
                if(madeSlingos) {
                    EventDispatcher.TriggerEvent(new SlingoEvent(result.NumSlingos));
                }
                if(result.NumPatternsCompleted > result.NumSlingos) {
                    EventDispatcher.TriggerEvent(new PatternCompleteEvent());
                }
            }

            if(game.matrix.isComplete()) {
                EventDispatcher.TriggerEvent(new FullCardEvent());
                EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.FULL_CARD));
                if(game.gameData.GetRemainingSpinsCount() > 0) {
                    SlingoKingdom.instance.StartBonusGame();
                }
                else {
                    EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.RESULT_STATE));
                }
                return;
            }

            bool canDaub = ui.reelSetController.HasUseableReelItem();
            if(!canDaub && !game.gameData.ExitDaubStateNaturalOccured) {
                game.gameData.ExitDaubStateNaturalOccured = true;
                EventDispatcher.TriggerEvent(new ExitDaubStateNatural());

                // the spin's daubs are over: the devilkins that are due move
                game.PostDaub();
                ui.matrixController.UpdateMatrix();
            }

            EventDispatcher.TriggerEvent(new ChangeGameStateEvent(this.GetNextStateId(game, canDaub, madeSlingos)));
        }

        #endregion

        private string GetNextStateId(SlingoGame game, bool canDaub, bool madeSlingos) {
            if(madeSlingos && game.matrix.GetMatrixType() == MatrixType.CASCADE) {
                return GameState.CASCADE_STATE;
            }
            if(canDaub) {
                return GameState.DAUB_STATE;
            }

            ReelSpin reelSpin = SlingoKingdom.instance.powerupManager.GetActivePowerup(PowerupType.PUP_REEL_SPIN) as ReelSpin;
            if(reelSpin != null && reelSpin.IsRespin) {
                return GameState.SPIN_STATE;
            }
            return game.gameData.GetRemainingSpinsCount() > 0 ? GameState.PRE_SPIN_STATE : GameState.EXTRA_SPIN_STATE;
        }
    } // class
} // namespace com.pellano.slingo.states
