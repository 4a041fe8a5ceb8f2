/*
 * Runs the enemy side of a player-versus-enemy slingo match. It builds a separate SlingoEngine
 * game, binds it to its own matrix and reels, and plays it automatically in a coroutine. Update
 * turns completed patterns on both the enemy's game and the player's game into progress fractions,
 * and the game ends when either side reaches 1. Completed slingo cells are passed from
 * PVEMatrixController through SlingoCells and consumed by Cascade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.game;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using com.pellano.slingo.log;
using UnityEngine;

public class PVEManager : MonoBehaviour
{
    #region Inspector properties
    public MatrixController matrixController;
    public ReelSetController reelSetController;
    public SlingoConfig slingoConfig;

    public PVEProgressTracker playerTracker;
    public PVEProgressTracker enemyTracker;
    #endregion
	
	#region Properties
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened PVEManager.
	/// </summary>
	public static PVEManager Instance { get; private set; }
	
	public SlingoGame CurrentGame { get; private set; }
	
	string currentLevelId;
	SlingoEngine slingoEngine;
	ElreviaStateMachine stateManager;

    /// <summary>
    /// The target slingo count, kept as a float so that progress division is not integer division.
    /// </summary>
    float winSlingoCount;

	public List<CellItem> SlingoCells { get; set; }
	
	PVEEnemyManager enemyManager;
	#endregion
	
	#region Mono Messages
	public void Awake()
	{
		Instance = this;
		SlingoCells = null;
	}
	
	public void Start()
	{
		enemyManager = gameObject.GetComponentInChildren<PVEEnemyManager>();
	}
	#endregion
	
	/// <summary>
	/// Needs Start to have found the enemy manager first. It always configures the devil enemy
	/// before beginning the game.
	/// </summary>
	public void Initialize()
	{
		currentLevelId = DataManager.Instance.CurrentLevelId;
		slingoConfig = DataManager.Instance.GetSlingoConfig();
		matrixController.IsEnemyMatrix = true;

		enemyManager.Configure(PVEEnemyType.DEVIL);

		BeginNewGame();
	}
	
	public void Update()
	{
		if (CurrentGame == null || SlingoKingdom.instance.currentGame == null) 
		{
			return;

		}
		// Example: 3 completed patterns with a target of 5 gives progress 0.6. The guard skips
		// this until both games exist.
		enemyTracker.Progress = CurrentGame.matrix.getNumPatternsCompleted() / winSlingoCount;
		playerTracker.Progress = SlingoKingdom.instance.currentGame.matrix.getNumPatternsCompleted() / winSlingoCount;
	}

    public float GetEnemyProgress()
    {
		return enemyTracker.Progress;
    }

	public float GetPlayerProgress()
	{
		return playerTracker.Progress;
	}
	
	public void BeginNewGame()
	{
		slingoEngine = new SlingoEngine(new UnityLogger());
		
		// A null or empty level id falls back to "L1", which is also written back to DataManager.
		if (currentLevelId == null || currentLevelId == string.Empty)
		{
			string defaultLevelId = "L1";
			currentLevelId = defaultLevelId;
			DataManager.Instance.CurrentLevelId = defaultLevelId;
            Debug.Log("PVE: going to default level");
        }
		
		StartNewGameByLevelId(currentLevelId, slingoConfig);
		
		StartCoroutine( Play() );
	}
	
	public void StartNewGameByLevelId(string levelId, SlingoConfig conf)
	{
		if (conf != null && slingoEngine != null)
		{
			try 
			{
				// An unknown level id throws KeyNotFoundException. The error is logged, and
				// CurrentGame and the controllers keep their previous values.
				CurrentGame = slingoEngine.CreateGame(levelId, conf);
				matrixController.Initialize(CurrentGame);
                reelSetController.Initialize (CurrentGame, matrixController);

                winSlingoCount = GetSlingoTargetCount();
			}
			catch (KeyNotFoundException kne)
			{
				Debug.LogError("PVE: Level id " + levelId + " not found in config file: " + kne);
			}
		}
	}

	/// <summary>
	/// Returns the target of the first SLINGOS objective, or -1 when there is none.
	/// </summary>
	public int GetSlingoTargetCount()
	{
		foreach (ObjectiveData data in CurrentGame.gameData.LevelObjectives)
		{
			if (data.Type == ObjectiveType.SLINGOS)
			{
				SlingosObjectiveData slinoObjective = data as SlingosObjectiveData;
				return slinoObjective.TargetNumSlingos;
			}
		}

		Debug.LogError ("Could not find slingos objective in PVE level");
		return -1;
	}

	public bool HasSlingoCells()
	{
		return SlingoCells != null && SlingoCells.Count > 0;
	}

	public void Spin()
	{
		bool isRiggedSpin = false;
		// The spin is never rigged. The results are pushed to the reels first and then to the
		// matrix view.
		SpinResultData result = CurrentGame.Spin(isRiggedSpin);
		reelSetController.ApplySpinResults(result, CurrentGame.GetReelIndicesToSpin(), isRiggedSpin);
		matrixController.UpdateMatrix();
	}

	public IEnumerator Cascade()
	{
		if (!HasSlingoCells())
		{
			yield break;
		}

		yield return StartCoroutine(matrixController.CascadeCoroutine (SlingoCells));
		SlingoCells = null;
	}

	public IEnumerator DaubOne()
	{
		// Scans columns left to right and daubs at most one cell: a random undaubed cell matching
		// the first usable, unused reel symbol. If no column has a match, it returns at once.
		List<ReelItem> reelsList = reelSetController.GetReelItemsList();
		for (int i = 0; i < reelSetController.NumCols; ++i)
		{
			ReelItem reel = reelsList[i];

			if (reel.IsUseable && !reel.IsUsed) 
			{
				List<Cell> daubableCells = CurrentGame.matrix.getUndaubedCellsBySymbol(reel.Symbol, i);
				if (daubableCells.Count > 0)
				{
					System.Random rand = RandomProvider.GetThreadRandom();
					int index = rand.Next(daubableCells.Count);
					Cell cell = daubableCells[index];
					
					int prevNumPatterns = CurrentGame.matrix.getNumPatternsCompleted();
					matrixController.ApplyDaubResult (cell);
					int currNumPatterns = CurrentGame.matrix.getNumPatternsCompleted();
					
					// The wait is 2 s when this daub completed a new pattern, otherwise 1 s.
					if (currNumPatterns > prevNumPatterns)
					{
						yield return new WaitForSeconds(2.0f);
					}
					else
					{
						yield return new WaitForSeconds(1.0f);
					}

					yield break;
				}
			}
		}
	}

	IEnumerator Play()
	{
		// Each round spins, waits 5 s, and then daubs and cascades until no reel item is usable or
		// either side has won. When the loop ends, the game moves to "ResultState".
		while (!IsGameOver())
		{
			Spin();
			yield return new WaitForSeconds(5.0f);

			while (reelSetController.HasUseableReelItem() && !IsGameOver())
			{
				yield return StartCoroutine(DaubOne());
				if (HasSlingoCells())
				{
					yield return StartCoroutine(Cascade());
				}
			}
		}

		EventDispatcher.TriggerEvent(new ChangeGameStateEvent("ResultState"));
	}

	bool IsGameOver ()
	{
		return GetEnemyProgress() >= 1.0f || GetPlayerProgress() >= 1.0f;
	}
}
