/*
 * Buff powerup that starts with three remaining charges and sets its inherited Value to 3.
 */
namespace com.pellano.slingo.data.powerups
{
	using System;
	using UnityEngine;

	[Serializable]
	public class PointMultiplier : BuffPowerup 
	{
		public PointMultiplier()
		{
			RemainingCharges = InitialCharges;
			Value = 3;
		}

		public override PowerupType Type
		{
			get { return PowerupType.PUP_POINT_MULTIPLIER; }
		}
		
		public override int InitialCharges
		{
			get { return 3; }
		}
		
	}
}
