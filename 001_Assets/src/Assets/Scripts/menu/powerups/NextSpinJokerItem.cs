/*
 * Icon for the next-spin joker that shows DISABLED and plays a sound on begin, and stops listening
 * for state changes after its last instance.
 */
using UnityEngine;

using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;

public class NextSpinJokerItem : PowerupIconGame
{		
	public override void OnPowerupBegin (Powerup powerup)
	{
		SetState(PowerupIconGameState.DISABLED);
		
		AudioManager.instance.Play("GSKPwrupJokerPlusSelect");
		base.OnPowerupBegin(powerup);
	}

	public override void OnPowerupEnd (Powerup powerup)
	{
		if (this.powerup.InstanceCount == 0) {
			RemoveStateChangeListeners();
		}
		
		base.OnPowerupEnd (powerup);
	}
}
