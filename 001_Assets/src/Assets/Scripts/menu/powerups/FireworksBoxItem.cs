/*
 * Icon for the fireworks box that switches to DISABLED before the base begin handling.
 */
using UnityEngine;

using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;

public class FireworksBoxItem : PowerupIconGame
{		
	public override void OnPowerupBegin (Powerup powerup)
	{
		SetState(PowerupIconGameState.DISABLED);
		
		base.OnPowerupBegin (powerup);
	}
}
