using System.Collections;
using UnityEngine;
using com.pellano.slingo.game;

/// <summary>
/// The in-game screen: holds the game's view controllers for the states, powerups and minigames, and starts the level's
/// minigame (the devil coin game, or the joker cup game) when a devil lands on a reel. A challenge game shows the leader-vs-you banner.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager instance;

	private const string DevilMinigamePrefabPath = "Prefabs/Minigames/DevilMinigame";
	private const string JokerCupMinigamePrefabPath = "Prefabs/Minigames/MiniGameJokerBallCup/MiniGameJokerBallCup";

	public MatrixController matrixController;
	public ReelSetController reelSetController;
	public SpinBtnController spinBtn;
	public HopperController hopperController;
	public FrenzyMeterController frenzyMeterController;
	public PowerupController powerupController;
	public MinigameTransitionController minigameTransitionController;
	public GameObject wildAnimationPanel;
	public UIPanel mainPanel;
	public GameObject slingoVisionParticles;
	public GameObject autoDaubParticles;
	public GameObject challengeObjectiveIndicator;

	private void Awake()
	{
		instance = this;
		reelSetController.OnDevilSpin += OnDevilSpin;
		challengeObjectiveIndicator.SetActive(SlingoKingdom.InitParams.ActiveChallenge != null);
	}

	private void OnDestroy()
	{
		reelSetController.OnDevilSpin -= OnDevilSpin;
		instance = null;
	}

	public void SetSlingoVisionParticlesActive(bool active)
	{
		slingoVisionParticles.SetActive(active);
	}

	public void SetAutoDaubParticlesActive(bool active)
	{
		autoDaubParticles.SetActive(active);
	}

	// The spin state goes to the minigame state while the minigame plays; the minigame blocker keeps the devil away.
	private void OnDevilSpin(ReelItem reelItem)
	{
		if (SlingoKingdom.instance.powerupManager.IsActivePowerup(PowerupType.PUP_MINIGAME_BLOCKER))
		{
			return;
		}
		matrixController.IsPlayingMinigame = true;
		StartCoroutine(PlayDevilMinigame(reelItem));
	}

	private IEnumerator PlayDevilMinigame(ReelItem reelItem)
	{
		yield return StartCoroutine(minigameTransitionController.PlayTransitionSequence(reelItem));
		// a level with the joker cup minigame plays it instead of the devil coin game
		bool jokerCup = SlingoKingdom.instance.currentGame.gameData.LevelData.AvailableMiniGames.Contains(MiniGameType.CUP);
		PopupManager.Instance.RequestPush(jokerCup ? JokerCupMinigamePrefabPath : DevilMinigamePrefabPath, true);
	}
}
