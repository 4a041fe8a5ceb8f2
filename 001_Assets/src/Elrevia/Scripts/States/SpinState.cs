/*
 * Plays one spin. On entry it resets the daub streak, starts the spin sound, reads and clears any
 * reel-spin powerup's respin flag, and runs a coroutine on UIManager. The coroutine gets the spin
 * result from the game, animates the reels, updates the matrix and waits for reel events. It then
 * either hands pest changes to the matrix and reels and waits for CELL_FLIP_COMPLETE, or sends
 * SpinEndEvent at once and requests the next state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using ElreviaKingdom = SlingoKingdom;

namespace com.pellano.slingo.states
{
	public class SpinState : BaseState
	{
		public SpinState() : base() {}
		
		public override void Enter()
		{
			DaubState.ConsecutiveDaubCount = 0;
			
			SlingoGame game = ElreviaKingdom.instance.currentGame;
			string sndStr = game.GetCurrentSpinType() == SpinType.REGULAR ? "GSKSpinLoop" : "GSKExtraSpinReelSpin1Shot";
			AudioManager.instance.Play(sndStr);

			List<int> reelIndices = ElreviaKingdom.instance.currentGame.GetReelIndicesToSpin();

			bool isRespin = false;
			ReelSpin reelSpinPup = ElreviaKingdom.instance.powerupManager.GetActivePowerup(PowerupType.PUP_REEL_SPIN) as ReelSpin;
			if (reelSpinPup != null)
			{
				isRespin = reelSpinPup.IsRespin;
				// Cleared right after reading, so the respin flag applies to this spin only; a
				// respin also keeps the ball in the hopper.
				reelSpinPup.ClearRespinStatus();
			}

			if (!isRespin)
			{
				UIManager.instance.hopperController.DespawnBall();
			}
			UIManager.instance.StartCoroutine(Spin(reelIndices, isRespin));

			// StartCoroutine runs Spin up to its first yield, so the game spin and the reel
			// results are already applied when this line runs.
			UIManager.instance.matrixController.SetElreviaCountForNewSpin();
		}
		
		public override void Exit()
		{
		}
		
		private IEnumerator Spin(List<int> reelIndices, bool isRespin)
		{
			SpinResultData spinResult = ElreviaKingdom.instance.currentGame.Spin(isRespin);
			UIManager.instance.reelSetController.ApplySpinResults(spinResult, reelIndices, isRespin);
			UIManager.instance.hopperController.IsSpinBtnHasBall = false;
			yield return UIManager.instance.reelSetController.StartCoroutine(UIManager.instance.reelSetController.WaitSpinFinish());
			// Only the regular loop is stopped here; the extra-spin sound is a one-shot.
			AudioManager.instance.Stop("GSKSpinLoop");
			UIManager.instance.matrixController.UpdateMatrix();
			Dictionary<string, Cell> pestChanges = spinResult.getPestChanges();
			if (!UIManager.instance.reelSetController.HasUseableReelItem())
			{
				AudioManager.instance.Play("GSKSpinNoMatch");
			}
			yield return UIManager.instance.reelSetController.StartCoroutine(UIManager.instance.reelSetController.WaitApplyReelEventsFinish());
			if (pestChanges.Count > 0)
			{
				// The listener is added before the changes are handed over, so a flip completion
				// raised during the handover is still caught.
				EventDispatcher.AddListener(SlingoEventType.CELL_FLIP_COMPLETE, OnCellFlipComplete);
				UIManager.instance.matrixController.SetDevilkinChanges(pestChanges);
				UIManager.instance.reelSetController.SetDevilkinChanges(pestChanges);
			}
			else
			{
				SpinEndEvent spinEnd = new SpinEndEvent(ElreviaKingdom.instance.currentGame.GetCurrentSpinType(), spinResult);
				EventDispatcher.TriggerEvent(spinEnd);
				
				// With no pest changes, a running minigame leads to MinigameState and anything
				// else to PreDaubState.
				if (UIManager.instance.matrixController.IsPlayingMinigame)
				{
					Debug.Log("SpinState -> MinigameState");
					EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.MINIGAME_STATE));
				}
				else
				{
					Debug.Log("SpinState -> PostDaubState");
					EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.PRE_DAUB_STATE));
				}
			}
		}

		private void OnCellFlipComplete(IEvent evt)
		{
			// Removed first so only one flip completion ends the spin; the result is read from
			// gameData because the coroutine's local spinResult is not in scope here.
			EventDispatcher.RemoveListener(SlingoEventType.CELL_FLIP_COMPLETE, OnCellFlipComplete);
			SpinEndEvent spinEnd = new SpinEndEvent(ElreviaKingdom.instance.currentGame.GetCurrentSpinType(), ElreviaKingdom.instance.currentGame.gameData.GetCurrentSpinResult());
			EventDispatcher.TriggerEvent(spinEnd);
			EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.PRE_DAUB_STATE));
		}
	}
}
