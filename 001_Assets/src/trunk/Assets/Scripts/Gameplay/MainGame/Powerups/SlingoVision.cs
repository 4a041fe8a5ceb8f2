/*
 * Buff powerup with three charges that switches the matrix into vision mode once its intro
 * animation finishes, and cannot run alongside the premium vision powerup. End clears the vision
 * flag, redraws the matrix and stops the animation before the base end runs.
 */
namespace com.pellano.slingo.data.powerups {
    [System.Serializable]
    public class SlingoVision : BuffPowerup {
        public override PowerupType Type { get { return PowerupType.PUP_SLINGO_VISION; } }

        public override int InitialCharges { get { return 3; } }

        public SlingoVision() {
            contentiousPowerupTypes.Add(PowerupType.PUP_PREMIUM_VISION);
        }

        public override void Begin() {
            base.Begin();
        }

        public override void End() {
            UIManager.instance.matrixController.isSlingoVision = false;
            UIManager.instance.matrixController.UpdateMatrix();
            UIManager.instance.matrixController.StopSlingoVisionAnim();
            base.End();
        }

        #region Virtual Methods

        public override void OnIntroAnimationComplete() {
            base.OnIntroAnimationComplete();
            UIManager.instance.matrixController.StartSlingoVisionAnim();
            // The flag is set before UpdateMatrix so the redraw happens in vision mode.
            UIManager.instance.matrixController.isSlingoVision = true;
            UIManager.instance.matrixController.UpdateMatrix();
        }
        #endregion
    }
}
