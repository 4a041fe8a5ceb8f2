/*
 * Runs a three-charge powerup that hands play to a matrix minigame. Begin consumes an instance,
 * turns off the spin button and starts the minigame as a coroutine. End stops the minigame and
 * restores the Slingo game state before the base End runs.
 */
namespace com.pellano.slingo.data.powerups
{
	using System;
	using com.pellano.slingo.events;
	using TelmeVan.Core;
	
	[Serializable]
	public class DevilkinDouser : Powerup
	{
		public DevilkinDouser()
		{
			Charges = 3;
		}

		public override PowerupType Type
		{
			get { return PowerupType.PUP_DEVILKIN_ZAPPER; }
		}

		override public void Begin()
		{
			base.Begin();
			
			ConsumeInstance();
			UIManager.instance.spinBtn.IsEnabled = false;
			Coroutiner.StartCoroutine(UIManager.instance.matrixController.StartDevilkinDouserGame(this));
		}
		
		override public void End()
		{
			UIManager.instance.matrixController.StopDevilkinDouserGame();
			RestoreSlingoGameState();
			
			base.End();
		}
		
		private DevilkinDouserMinigame game;
		
		override protected bool AdditionalQualificationsForEnableMet()
		{
			bool qualified = false;
			// The powerup is only offered when the matrix controller reports pests.
			if(UIManager.instance.matrixController.HasPests())
			{
				qualified = true;
			}
			
			return qualified;
		}
	}
}
