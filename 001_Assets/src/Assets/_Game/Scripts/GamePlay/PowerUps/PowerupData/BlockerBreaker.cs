/*
 * A powerup for breaking blockers on the matrix. Begin disables the spin button, turns on the
 * matrix controller's isSlingoVision, and forces the game into DaubState if it is elsewhere. It is
 * only offered while the matrix has active blockers, and it cancels itself once a rocket destroys
 * the last one. End and Cancel both restore the saved game state and redraw the matrix; End also
 * consumes an instance, while Cancel returns to PreSpinState when the saved state was not
 * DaubState.
 */
using UnityEngine;
using com.pellano.slingo.audio;
using com.pellano.slingo.events;
using com.pellano.slingo.states;

namespace com.pellano.slingo.data.powerups
{
    [System.Serializable]
    public class BlockerBreaker : Powerup
    {
        public static string HammerPrefabPath = "Prefabs/VFX/BlockerBreaker";
        public override PowerupType Type { get { return PowerupType.PUP_BLOCKER_BREAKER; } }
        private bool wasInDaubStateOnBegin = true;

        protected override void saveSlingoGameState()
        {
            base.saveSlingoGameState();
            // Recorded alongside the base saved state so Cancel knows whether the forced switch to
            // DaubState must be undone.
            wasInDaubStateOnBegin = SlingoKingdom.instance.GameStateMachine.CurrentState is DaubState;
        }

        public override void Begin()
        {
            base.Begin();

            EventDispatcher.AddListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
            AudioManager.instance.Play("GSKPwrupBlkbreakerSelect");
            UIManager.instance.spinBtn.IsEnabled = false;
            UIManager.instance.matrixController.isSlingoVision = true;

            // The state change is requested before UpdateMatrix, so the redraw follows the switch
            // to DaubState.
            if (!(SlingoKingdom.instance.GameStateMachine.CurrentState is DaubState))
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent("DaubState"));

            UIManager.instance.matrixController.UpdateMatrix();
        }
        public override void End()
        {
            RestoreSlingoGameState();
            UIManager.instance.matrixController.UpdateMatrix();
            EventDispatcher.RemoveListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
            ConsumeInstance();
            base.End();
        }
        public override void Cancel()
        {
            base.Cancel();
            RestoreSlingoGameState();
            UIManager.instance.matrixController.UpdateMatrix();
            if (!wasInDaubStateOnBegin)
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent("PreSpinState"));
            EventDispatcher.RemoveListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
        }
        public override void Destroy()
        {
            EventDispatcher.RemoveListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
            base.Destroy();
        }

        protected override bool AdditionalQualificationsForEnableMet()
        {
            bool result = false;
            if (UIManager.instance.matrixController.HasActiveBlockers())
                result = true;

            return result;
        }

        private void OnBlockerDestroyedByRocket(IEvent evt)
        {
            // The isActive check keeps a rocket hit from acting on a powerup that is not running.
            // Cancel runs here rather than End, so the state is restored and PreSpinState is
            // returned to if needed.
            if (!UIManager.instance.matrixController.HasActiveBlockers() && isActive())
                Cancel();
        }
    }
}
