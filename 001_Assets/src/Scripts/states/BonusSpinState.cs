/*
 * Starts each spin of the bonus round. The first entry, with no bonus spins made yet, disables the
 * spin button, plays the bonus-start animations, adds frenzy points and waits for
 * SLINGO_BONUS_ANIM_DONE before spinning; later entries spin at once. A spin counts itself, plays
 * audio and takes a ball from the hopper. Half a second later it spins, waits for the reels and
 * hands off to BonusDaubState.
 */
using System.Collections;
using System.Collections.Generic;

using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;
using TelmeVan.Core;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;

    public class BonusSpinState : BaseState {
        public BonusSpinState() {
        }

        /// <summary>
        /// Guards StartSpin against re-entry while a spin coroutine is running; it is cleared only
        /// after the reels stop.
        /// </summary>
        private bool isSpinning = false;


        #region BaseState Implementation
        public override void Enter() {

            SlingoGame currentGame = SlingoKingdom.instance.currentGame;

            if(currentGame.gameData.BonusSpinsCount == 0) {


                EventDispatcher.AddListener(SlingoEventType.SLINGO_BONUS_ANIM_DONE, OnSlingoBonusAnimComplete);

                UIManager.instance.matrixController.StartGameBonusAnim();
                UIManager.instance.reelSetController.StartGameBonus();

                UIManager.instance.spinBtn.IsEnabled = false;

                currentGame.gameData.GetFrenzyMeter().AddPointsForFrenzyMode();
                UIManager.instance.frenzyMeterController.UpdateFrenzyMeter(true);
                return;
            }

            StartSpin(currentGame);

        }

        public override void Exit() {
        }
        #endregion

        private void StartSpin(SlingoGame currentGame) {

            if(isSpinning == true) {
                return;
            }

            isSpinning = true;

            // Incremented before the audio, so the first bonus spin plays clip 1 and counts above
            // 5 reuse clip 5.
            currentGame.gameData.BonusSpinsCount++;

            UIManager.instance.spinBtn.SlingoramaClick();

            if(!AudioManager.instance.IsPlaying("FENROTOREndgameMusLoop")) {
                AudioManager.instance.Play("FENROTOREndgameMusLoop");
            }

            if(currentGame.GetCurrentSpinType() != SpinType.REGULAR) {
                AudioManager.instance.Play("FENROTORExtraSpinReelSpin1Shot");
            }
            else {
                int count = currentGame.gameData.BonusSpinsCount;

                if(count > 5) {
                    count = 5;
                }

                AudioManager.instance.Play("FENROTOREndgameSpinClick" + count);
            }

            UIManager.instance.hopperController.DespawnBall();

            UIManager.instance.StartCoroutine(Spin(currentGame));

        }

        private IEnumerator Spin(SlingoGame currentGame) {

            yield return new UnityEngine.WaitForSeconds(0.5f);

            bool isRespin = false;

            // isRespin is always false here, so every bonus spin is made as a non-respin.
            SpinResultData spinResult = currentGame.Spin(isRespin);

            UIManager.instance.reelSetController.ApplySpinResults(spinResult, currentGame.GetReelIndicesToSpin(), isRespin);
            UIManager.instance.hopperController.IsSpinBtnHasBall = false;

            yield return UIManager.instance.reelSetController.StartCoroutine(UIManager.instance.reelSetController.WaitSpinFinish());

            isSpinning = false;

            int count = currentGame.gameData.BonusSpinsCount;

            if(count > 5) {
                count = 5;
            }

            // Recomputes the same capped id as StartSpin, so the matching click clip is the one
            // stopped.
            AudioManager.instance.Stop("FENROTOREndgameSpinClick" + count);

            EventDispatcher.TriggerEvent(new ChangeGameStateEvent("BonusDaubState"));
            EventDispatcher.TriggerEvent(new SpinEndEvent(currentGame.GetCurrentSpinType(), spinResult));

        }// Spin

        /// <summary>
        /// Fires once the bonus-start animation finishes and makes the first bonus spin through the
        /// same StartSpin path as later spins.
        /// </summary>
        private void OnSlingoBonusAnimComplete(IEvent evt) {
            StartSpin(SlingoKingdom.instance.currentGame);
        }


    } // class
} // namespace 
