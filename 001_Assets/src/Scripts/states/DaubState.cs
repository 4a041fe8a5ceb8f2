/*
 * Handles the player's taps on the board between spins. Enter attaches daub and press listeners,
 * resets the frenzy meter's deplete timer and starts a per-frame coroutine that drops the meter
 * until Exit sets complete. A daub on a non-void, daubable cell is applied and, unless fireworks
 * are active, moves to PostDaubState. Other non-void taps play the invalid-daub animation.
 */
using System.Collections;
using System.Collections.Generic;

using com.pellano.slingo.events;
using com.pellano.slingo.analytics;
using TelmeVan.Core;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;
    using UnityEngine;

	public class DaubState : BaseState {
        public DaubState() {
		}

        #region BaseState Implementation

        public override void Enter() {
            EventDispatcher.AddListener(SlingoEventType.DAUB, OnDaub);
            EventDispatcher.AddListener(SlingoEventType.DAUB_PRESS, OnDaubPress);

            UIManager.instance.frenzyMeterController.ResetDepleteTimer();

            // Must be reset before the coroutine starts: Exit leaves it true, and the loop would
            // otherwise end on its first check.
            complete = false;
            this.updateCoroutine = Coroutiner.StartCoroutine(CheckFrenzyMeter());
        }

        public override void Exit() {
            EventDispatcher.RemoveListener(SlingoEventType.DAUB, OnDaub);
            EventDispatcher.RemoveListener(SlingoEventType.DAUB_PRESS, OnDaubPress);

            this.complete = true;
            this.updateCoroutine = null;
        }

        #endregion

        /// <summary>
        /// Ticks once per frame through yield return null; the loop ends on the first check after
        /// complete turns true.
        /// </summary>
        private IEnumerator CheckFrenzyMeter() {
            while(this.complete == false) {
                UIManager.instance.frenzyMeterController.HitBarDrop();
                yield return null;
            }
            yield return null;
        }

        private void OnDaub(IEvent e) {
            Vector2 gridPosition = ((DaubEvent)e).gridPosition;

            if(UIManager.instance.matrixController.IsVoidCell(gridPosition) == true) {
                // daub isn't valid, do nothing
                return;
            }

            bool cheating = false;

            if(UIManager.instance.matrixController.IsDaubable(gridPosition) || cheating) {

                // Cells with an active blocker still get the daub applied and still change state,
                // but they skip the count, sound, tutorial step and level-play event.
                if(!UIManager.instance.matrixController.HasActiveBlocker(gridPosition)) {
                    DaubState.ConsecutiveDaubCount++;
                    PlayDaubSound();

                    if(TutorialManager.Instance.IsTutorialConstructed) {
                        TutorialManager.Instance.PlayNextTutorial();
                    }

                    DrareVanManager.Instance.PlayerLevelPlayEvent("daub");
                }

                UIManager.instance.matrixController.ApplyDaubResult(gridPosition);

                // While fireworks are active the machine stays in DaubState; SetFireworksActive is
                // how other code toggles this.
                if(!this.fireworksActive) {
                    EventDispatcher.TriggerEvent(new ChangeGameStateEvent("PostDaubState"));
                }
            }
            else {
                UIManager.instance.matrixController.PlayInvalidDaubAnim(gridPosition);
            }
        }

        public void SetFireworksActive(bool active) {
            this.fireworksActive = active;
        }

        private void OnDaubPress(IEvent e) {
            Vector2 gridPosition = ((DaubPressEvent)e).gridPosition;

            if(UIManager.instance.matrixController.IsVoidCell(gridPosition) == true) {
                return;
            }

            UIManager.instance.matrixController.PressTile(gridPosition);
        }

        private void PlayDaubSound() {
            // ConsecutiveDaubCount is static and shared across instances and is incremented before
            // this call. Counting from 0, daubs 1 to 6 play clips 1 to 6, and later daubs reuse
            // clip 6.
            int index = DaubState.ConsecutiveDaubCount;

            if(index > this.maxDaubSoundIndex) {
                index = this.maxDaubSoundIndex;
            }

            string id = this.daubSoundPrefix + index;
            AudioManager.instance.Play(id);
        }

        private Coroutine updateCoroutine;
        private bool complete;
        private string daubSoundPrefix = "FENROTORSquareSelect";
        private int maxDaubSoundIndex = 6;
        private bool fireworksActive = false;

        public static int ConsecutiveDaubCount;
    } // class
} // namespace com.pellano.slingo.states
