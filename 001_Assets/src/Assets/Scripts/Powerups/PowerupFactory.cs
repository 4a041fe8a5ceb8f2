/*
 * Maps a PowerupType to a new instance of the matching Powerup subclass. It never returns null:
 * PUP_NONE, PUP_EXTRA_PLAY and any unlisted value all produce an UnknownPowerup.
 */
using com.pellano.slingo.data;
using UnityEngine;

namespace com.pellano.slingo.data.powerups
{
	public static class PowerupFactory
	{
		/// <summary>
		/// Creates a new object on every call, so each caller owns its instance and must call
		/// Destroy on it to remove the GAMEPLAY_OVER listener that the Powerup constructor
		/// registers.
		/// </summary>
		public static Powerup CreatePowerup(PowerupType type)
		{
			Powerup powerup;

			switch (type)
			{
				case PowerupType.PUP_NONE:
				{
					powerup = new UnknownPowerup();
					break;
				}

				case PowerupType.PUP_SUPER_JOKER:
				{
					powerup = new SuperJoker();
					break;
				}

				case PowerupType.PUP_SLINGO_VISION:
				{
					powerup = new SlingoVision();
					break;
				}

				case PowerupType.PUP_BLOCKER_BREAKER:
				{
					powerup = new BlockerBreaker();
					break;
				}

				case PowerupType.PUP_POINT_MULTIPLIER:
				{
					powerup = new PointMultiplier();
					break;
				}

				case PowerupType.PUP_NEXT_SPIN_JOKER:
				{
					powerup = new NextSpinJoker();
					break;
				}
					
				case PowerupType.PUP_MINIGAME_BLOCKER:
				{
					powerup = new MinigameBlocker();
					break;
				}
					
				case PowerupType.PUP_DEVILKIN_ZAPPER:
				{
					powerup = new DevilkinDouser();
					break;
				}
					
				case PowerupType.PUP_PREMIUM_VISION:
				{
					powerup = new PremiumVision();
					break;
				}
					
				case PowerupType.PUP_FIREWORKS_BOX:
				{
					powerup = new FireworksBox();
					break;
				}
					
				case PowerupType.PUP_FIREWORKS_BOX_PREMIUM:
				{
					powerup = new FireworksBoxPremium();
					break;
				}
					
				case PowerupType.PUP_AUTO_DAUB:
				{
					powerup = new AutoDaubPremium();
					break;
				}
				
				case PowerupType.PUP_REEL_SPIN:
				{
					powerup = new ReelSpin();
					break;
				}

				// Extra play has no dedicated class here and shares the fallback type.
				case PowerupType.PUP_EXTRA_PLAY:
				{
					powerup = new UnknownPowerup();
					break;
				}

				default:
				{
					powerup = new UnknownPowerup();
					break;
				}
			}

			return powerup;
		}
	}
}
