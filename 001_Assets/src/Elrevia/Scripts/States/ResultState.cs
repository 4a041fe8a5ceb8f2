/*
 * Ends a level. On entry it marks the level over, closes any running tutorial, announces the end
 * of gameplay and plays a win or lose moment whose callback reports the result. Moving on waits
 * for the matrix deconstruct event, which starts a coroutine on UIManager. That coroutine may show
 * a story scene and, in a challenge, waits for the challenge result before loading a map scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;
using ElreviaKingdom = SlingoKingdom;

namespace com.pellano.slingo.states
{
	public class ResultState : BaseState
	{
		public ResultState() : base()
		{
		}
		
		public override void Enter()
		{
			// Registered before anything below triggers events, so a completion raised during
			// Enter is not missed.
			EventDispatcher.AddListener(SlingoEventType.MATRIX_DECONSTRUCT_ANIM_COMPLETE, OnMatrixDeconstructComplete);
			ElreviaKingdom.instance.currentGame.HasLevelEnded = true;
			
			// end the tutorial if it is on
			if (TutorialManager.Instance.IsTutorialConstructed)
			{
				TutorialManager.Instance.EndTutorial();
			}
			
			EventDispatcher.TriggerEvent(new GameplayOverEvent());
			
			PlayResultAnim();
		}
		
		public override void Exit()
		{
			EventDispatcher.RemoveListener(SlingoEventType.MATRIX_DECONSTRUCT_ANIM_COMPLETE, OnMatrixDeconstructComplete);
		}
		
		private void PlayResultAnim()
		{
			AudioManager.instance.Stop(GetInGameMusicLoopId());
			AudioManager.instance.Stop("FENROTORExtraSpinMusLoop1");
			
			var game = ElreviaKingdom.instance.currentGame;
			
			if (game.PlayerQuit)
			{
				// Adds the negative of the current score, so a score of 1200 receives -1200; a
				// quit skips the animation and reports a loss at once.
				game.gameData.AddScore(-game.GetCurrentScore(), false, false);
				OnLose();
			}
			else if (PlayerWon())
			{
				EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.WIN_MOMENT, Vector3.zero, Vector3.one, "GSKMusicIngameOutroWon", OnWin));
			}
			else if (ElreviaKingdom.instance.IsChallenge)
			{
				// A lost challenge also reports at once, without the lose animation.
				OnLose();
			}
			else
			{
				EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.LOSE_MOMENT, Vector3.zero, Vector3.one, "GSKMusicIngameOutroLost", OnLose));
			}
		}
		
		private bool PlayerWon()
		{
			var game = ElreviaKingdom.instance.currentGame;
			if (PVEManager.Instance == null)
			{
				return game.isGameWon(true);
			}
			// In player-versus-enemy play the player must be strictly ahead, so equal progress
			// counts as a loss.
			return PVEManager.Instance.GetPlayerProgress() > PVEManager.Instance.GetEnemyProgress();
		}
		
		private void OnWin()
		{
			StartSceneEnd();
		}
		
		private void OnLose()
		{
			StartSceneEnd();
		}
		
		private IEnumerator SwitchToMap()
		{
			if (NISManager.instance != null && !ElreviaKingdom.instance.IsChallenge)
			{
				ServerLevelData levelData =
					ElreviaKingdom.instance.currentPlayer.GetLevelDataViaId(ElreviaKingdom.instance.currentLevelId);

				// The L100 story scene shows once per device, tracked by the seenL100nis
				// PlayerPrefs flag; after that, a win on L100 shows no story scene because the
				// else branch is skipped.
				if (PlayerWon() && ElreviaKingdom.instance.currentLevelId == "L100")
				{
					int seenLevel100Nis = PlayerPrefs.GetInt("seenL100nis", 0);
					if (seenLevel100Nis == 0)
					{
						NISManager.instance.ShowEndInitialMapNIS();
						PlayerPrefs.SetInt("seenL100nis", 1);
					}
				}
				else if (levelData.playCount <= 1)
				{
					NISManager.instance.startOutroNIS();
				}
			}

			UIManager.instance.powerupController.Destroy();
			if (ElreviaKingdom.instance.IsChallenge)
			{
				// Polls once per frame for up to 15 seconds of Unix time while the challenge
				// result is still missing, with an activity indicator shown meanwhile.
				int timeout = TimeUtils.UnixTimeStamp() + 15;
				EventDispatcher.TriggerEvent(new ShowActivityIndicatorEvent(null, 0));
				while (TimeUtils.UnixTimeStamp() < timeout && DataManager.Instance.lastResultNotification.challenge == null)
				{
					yield return null;
				}
				EventDispatcher.TriggerEvent(new HideActivityIndicatorEvent());
				
				if (DataManager.Instance.lastResultNotification.challenge == null)
				{
					GameObject dialog = null;
					if (PopupManager.Instance != null)
					{
						dialog = PopupManager.Instance.RequestPushDialog(DialogType.ERROR);
					}

					ErrorMessagingData.ErrorDefinition eDef = ErrorMessagingData.GetErrorDefinition(60000, false);
					if (dialog != null)
					{
						dialog.GetComponent<MessagingController>().Configure(eDef,
							() =>
							{
								LoadingManager.SwitchToScene(SceneMode.MapMode);
							});
						// Ends the coroutine, so the map loads only from the dialog's callback;
						// with no dialog the code falls through to the normal scene switch.
						yield break;
					}
				}
				
			}
			LoadingManager.SwitchToScene(LoadingManager.GetLastPlayedMapScene());
			
			yield return null;
		}
		
		private void OnMatrixDeconstructComplete(IEvent evt)
		{
			EventDispatcher.RemoveListener(SlingoEventType.MATRIX_DECONSTRUCT_ANIM_COMPLETE, OnMatrixDeconstructComplete);
			// States are not MonoBehaviours, so the coroutine runs on UIManager; the listener is
			// removed first so a repeated event cannot start a second switch.
			UIManager.instance.StartCoroutine(SwitchToMap());
		}

		private void StartSceneEnd()
		{
			EventDispatcher.TriggerEvent(new GameCompleteEvent());
			DataManager.Instance.ProcessLevelResult(ElreviaKingdom.instance.currentGame);
		}
	}
}
