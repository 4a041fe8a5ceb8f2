/*
 * Icon for the point multiplier that shows DISABLED, runs the base begin handling, then plays its
 * sound.
 */
using com.pellano.slingo.data.powerups;

public class PointMultiplierItem : PowerupIconGame
{		
	public override void OnPowerupBegin (Powerup powerup)
	{
		SetState(PowerupIconGameState.DISABLED);
		
		base.OnPowerupBegin(powerup);
		AudioManager.instance.Play ("GSKPwrupPointMultSelect");
	}
	
    public override void OnPowerupEnd(Powerup powerup)
    {
		base.OnPowerupEnd(powerup);
    }
}
