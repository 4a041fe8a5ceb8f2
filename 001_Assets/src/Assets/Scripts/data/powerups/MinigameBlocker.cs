/*
 * Buff powerup that starts with three remaining charges; its Begin and End only defer to
 * BuffPowerup.
 */
namespace com.pellano.slingo.data.powerups
{
	using System;

	[Serializable]
	public class MinigameBlocker : BuffPowerup
	{
		public MinigameBlocker()
		{
			RemainingCharges = InitialCharges;
		}
		
		public override PowerupType Type
		{
			get { return PowerupType.PUP_MINIGAME_BLOCKER; }
		}
		
		public override int InitialCharges
		{
			get { return 3; }
		}

		override public void Begin()
		{
			base.Begin();
		}
		
		override public void End()
		{
			
			base.End();
		}
	}
}
