namespace com.pellano.slingo.data.powerups
{
	using System;
	
	/// <summary>
	/// Premium variant that always fires five projectiles, whatever the consecutive-days count.
	/// </summary>
	public class FireworksBoxPremium : FireworksBox 
	{
		public FireworksBoxPremium()
		{
			preGameBegin = true;
		}

		public override PowerupType Type
		{
			get { return PowerupType.PUP_FIREWORKS_BOX_PREMIUM; }
		}
		
		/// Overrides the use of the class-static variable `projectileCount` with a constant 5.
		protected override int GetProjectileCount()
		{
			return 5;
		}
	}
}
