/*
 * Game-screen vision icon that disables itself before the base begin handling, then plays the
 * select and reveal sounds.
 */
using UnityEngine;
using com.pellano.slingo.events;

public class SlingoVisionItem : PowerupIconGame {
    public override void OnPowerupBegin(Powerup powerup) {
        this.SetState(PowerupIconGameState.DISABLED);
        base.OnPowerupBegin(powerup);
        AudioManager.instance.Play("GSKPwrupSlingoVisionSelect");
        AudioManager.instance.Play("GSKPwrupSlingoVisionReveal");
    }
}
