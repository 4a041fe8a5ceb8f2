using System.Collections;
using UnityEngine;
using com.pellano.slingo.game;

/// <summary>
/// The in-game screen: holds the game's view controllers for the states, powerups and minigames, and starts the devil
/// coin minigame when a devil lands on a reel.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager instance;

	private const string DevilMinigamePrefabPath = "Prefabs/Minigames/DevilMinigame";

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

	private void Awake()
	{
		instance = this;
		reelSetController.OnDevilSpin += OnDevilSpin;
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

	// The spin state goes to the minigame state while the minigame plays.
	private void OnDevilSpin(ReelItem reelItem)
	{
		matrixController.IsPlayingMinigame = true;
		StartCoroutine(PlayDevilMinigame(reelItem));
	}

	private IEnumerator PlayDevilMinigame(ReelItem reelItem)
	{
		yield return StartCoroutine(minigameTransitionController.PlayTransitionSequence(reelItem));
		PopupManager.Instance.RequestPush(DevilMinigamePrefabPath, true);
	}
}
