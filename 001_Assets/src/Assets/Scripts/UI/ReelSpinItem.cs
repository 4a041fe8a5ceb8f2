/*
 * Game-screen icon for the reel spin powerup that disables itself when the powerup begins and
 * overrides the base reaction to one game state. On entering SpinState, an inactive powerup that
 * still has instances is disabled and nothing else happens. Any other state, or no state id, goes
 * to the base handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReelSpinItem : PowerupIconGame {
    /// <summary>
    /// Built on the first state change and shared by all instances.
    /// </summary>
    private static Dictionary<string, int> sSlingoStateToPowerupIconGameState;

    public override void OnPowerupBegin(Powerup powerup) {
        this.SetState(PowerupIconGameState.DISABLED);
        base.OnPowerupBegin(powerup);
        AudioManager.instance.Play("GSKPwrupReelBlitzSelect");
    }

    protected override void OnSlingoStateChanged(com.pellano.slingo.events.IEvent evt) {
        string id = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
        if (id != null) {
            if (sSlingoStateToPowerupIconGameState == null) {
                // only the spin state gets custom behavior
                sSlingoStateToPowerupIconGameState = new Dictionary<string, int>(1)
                {
                    {"SpinState", 0},
                };
            }

            int state;
            if (sSlingoStateToPowerupIconGameState.TryGetValue(id, out state)) {
                switch (state) {
                    case 0:
                        // When the powerup is active or has no instances left, the base handler is
                        // not called either, so the icon keeps its state.
                        if (!this.powerup.isActive() && this.powerup.InstanceCount > 0) {
                            this.SetState(PowerupIconGameState.DISABLED);
                        }
                        break;
                    default:
                        base.OnSlingoStateChanged(evt);
                        break;
                }
            } else {
                base.OnSlingoStateChanged(evt);
            }

        } else {
            base.OnSlingoStateChanged(evt);
        }
    }
}
