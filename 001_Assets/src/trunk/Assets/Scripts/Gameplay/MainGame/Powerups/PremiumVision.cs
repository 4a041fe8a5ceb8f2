/*
 * Pre-game powerup that reveals the board like the standard vision powerup and cannot run
 * alongside it. Begin plays the sounds and consumes an instance at once. When the intro animation
 * finishes, the vision effect and particles start, and the pre-game begin is reported done half a
 * second later. End turns the particles off.
 */
using System.Collections;
using UnityEngine;

namespace com.pellano.slingo.data.powerups {
    public class PremiumVision : Powerup {
        public override PowerupType Type {
            get { return PowerupType.PUP_PREMIUM_VISION; }
        }

        public PremiumVision() {
            this.preGameBegin = true;
            this.contentiousPowerupTypes.Add(PowerupType.PUP_SLINGO_VISION);
        }

        public override void Begin() {
            base.Begin();
            AudioManager.instance.Play("GSKPwrupSlingoVisionSelect");
            AudioManager.instance.Play("GSKPwrupSlingoVisionReveal");
            this.ConsumeInstance();
        }

        public override void End() {
            base.End();
            UIManager.instance.SetSlingoVisionParticlesActive(false);
        }

        /// <summary>
        /// Always usable, whatever the board or game state.
        /// </summary>
        public override bool IsUseable() {
            return true;
        }

        private void StartPremiumVisionEffect() {
            UIManager.instance.matrixController.StartSlingoVisionAnim();
            UIManager.instance.matrixController.isSlingoVision = true;
            UIManager.instance.matrixController.UpdateMatrix();
            UIManager.instance.SetSlingoVisionParticlesActive(true);
        }

        #region Virtual Methods

        public override void OnIntroAnimationComplete() {
            base.OnIntroAnimationComplete();
            this.StartPremiumVisionEffect();
            // DonePreGameBegin runs 0.5 s after the effect starts, through the shared coroutine
            // runner.
            TelmeVan.Core.Coroutiner.StartCoroutine(this.DelayDonePregameBegin(0.5f));
        }

        private IEnumerator DelayDonePregameBegin(float delay) {
            yield return new WaitForSeconds(delay);
            this.DonePreGameBegin();
        }

        #endregion
    }
}
