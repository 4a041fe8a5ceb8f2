/*
 * Runs the hopper that holds spin balls on the game board. It builds the hopper with an animation,
 * fills it with pooled ball objects of four kinds, and removes or explodes those balls as play
 * goes on. Ball objects live in the "Hopper" spawn pool. ballCount tracks how many balls the
 * hopper should hold, and ballTypesInHopper keeps their kinds in spawn order. Initialize must run
 * before construction, because it fetches the pool and the prefabs. Update reconciles the two
 * counts each frame, despawning the oldest ball whenever ballCount falls below the pool size, and
 * this is how DespawnBall takes effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.player;
using System;
using SimpleJSON;

public class HopperController : GameElementController 
{
    
    public delegate void OnHopperConstructionComplete();

    /// <summary>
    /// Raised once PlayConstructAnim has spawned the starting balls and recorded the first ball's
    /// position.
    /// </summary>
    public event OnHopperConstructionComplete HopperConstructCompleteEvent;

    public UILabel counterLabel;
    private float spawnInterval = 0.15f;
    public string ballPrefabName;
    public string goldBallPrefabName;
	public string greenBallPrefabName;
	public GameObject ExtraSpinsRootObject;
	public Animator ExtraSpinsAnimator;
    public Animator animator;
    public Transform SpawnPoint;
	public Transform FreeSpinSpawnPoint;
	public enum HopperBallType
	{
		Unknown,
		STANDARD_SPIN,
		FINAL_SPIN,
		EXTRA_SPIN,
		FREE_SPIN
	};
	/// <summary>
	/// World position of the first ball after construction; Vector3.zero means it has not been
	/// recorded yet.
	/// </summary>
	Vector3 firstBallPosition = Vector3.zero;

    PathologicalGames.SpawnPool pool;
    /// <summary>
    /// Balls the hopper should hold, which can differ from the pool size: SpawnBalls raises it
    /// before spawning, and DespawnBall lowers it before Update removes the object.
    /// </summary>
    private int ballCount;
    private Transform ballPrefab;
    private Transform goldBallPrefab;
	private Transform greenBallPrefab;
	/// <summary>
	/// Maps each ball kind to its pooled prefab, with FREE_SPIN sharing the standard prefab.
	/// SetupNewBall indexes it directly, so spawning a kind whose prefab name was null throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<HopperBallType, Transform> BallPrefabs;
	/// <summary>
	/// Kinds of the pooled balls, oldest first. Update removes index 0 together with pool[0], so
	/// both must stay in the same order.
	/// </summary>
	private List<HopperBallType> ballTypesInHopper;
    private bool isSpinBtnHasBall = false;
    private bool explosionsFinished;

    private Player player;
	private int NumExtraSpins;
	[HideInInspector]
	public bool hopperIsConstructed = false;
    protected override float ConstructDelay
    {
        get { return 1.2f; }
    }

    protected override void Start()
    {
        base.Start();
        EventDispatcher.AddListener(SlingoEventType.SPAWN_SPINNERS, OnSpawnSpinners);
        EventDispatcher.AddListener(SlingoEventType.CHEAT, OnCheat);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.RemoveListener(SlingoEventType.SPAWN_SPINNERS, OnSpawnSpinners);
        EventDispatcher.RemoveListener(SlingoEventType.CHEAT, OnCheat);
    }

    // The debug panel's "use spinner": a spinner ball (one extra premium spin) goes into the hopper.
    private void OnCheat(IEvent evt)
    {
        if (((CheatEvent)evt).CheatParams.cheatType == CheatType.USE_SPINNER)
        {
            StartCoroutine(SpawnBalls(1, HopperBallType.FINAL_SPIN));
            SlingoKingdom.instance.currentGame.gameData.AddExtraSpins(1, SpinType.EXTRA_PREMIUM);
        }
    }

    public void Initialize( int numExtraSpins )
    {
		NumExtraSpins = numExtraSpins;
		hopperIsConstructed = false;
        // Every ball method goes through this pool, so nothing may spawn before Initialize has
        // run.
        pool = PathologicalGames.PoolManager.Pools["Hopper"];

		BallPrefabs = new Dictionary<HopperBallType, Transform>();
		// for now alias this to standard spin
		if (ballPrefabName != null) {
			ballPrefab = pool.prefabs [ballPrefabName];
			BallPrefabs [HopperBallType.STANDARD_SPIN] = ballPrefab;
			BallPrefabs [HopperBallType.FREE_SPIN] = ballPrefab;
		} else
		{
			Debug.LogError ("ballPrefabName == null");
		}

        if (goldBallPrefabName != null) {
            goldBallPrefab = pool.prefabs [goldBallPrefabName];
			BallPrefabs [HopperBallType.FINAL_SPIN] = goldBallPrefab;
        } else
		{
			Debug.LogError ("ballPrefabName == null");
		}

		if (greenBallPrefabName != null) {
			greenBallPrefab = pool.prefabs [greenBallPrefabName];
			BallPrefabs [HopperBallType.EXTRA_SPIN] = greenBallPrefab;
		} else
		{
			Debug.LogError ("ballPrefabName == null");
		}
        ballCount = 0;

        player = DataManager.Instance.GetCurrentPlayer();

		ballTypesInHopper = new List<HopperBallType> ();
    }

	public Vector3 GetNextBallPosition()
	{
		// Zero stands for not recorded, so until construction finishes the spawn point is used
		// instead.
		if (firstBallPosition != Vector3.zero)
		{
			return firstBallPosition;
		}

		return GetNextSpawnPosition().position;
	}

	/// <summary>
	/// Reports the oldest ball's kind, which is the one Update despawns next, or Unknown when the
	/// hopper is empty or Initialize has not run.
	/// </summary>
	public HopperBallType GetNextBallType()
	{
		if (ballTypesInHopper != null && ballTypesInHopper.Count > 0)
		{
			return ballTypesInHopper[0];
		}
		return HopperBallType.Unknown;
	}

	private IEnumerator ExtraSpinsAnim()
	{
		ExtraSpinsRootObject.SetActive(true);
		ExtraSpinsAnimator.enabled = true;
		yield return StartCoroutine(ExtraSpinsAnimator.WaitAnimatorFinish("Base Layer.ExtraSpins"));
		ExtraSpinsAnimator.enabled = false;
		ExtraSpinsRootObject.SetActive(false);
	}

    protected override IEnumerator PlayConstructAnim()
    {
        // Together with the next wait, the build animation starts 1.2 + 0.5 = 1.7 seconds after
        // this coroutine begins.
        yield return new WaitForSeconds(ConstructDelay);

        yield return new WaitForSeconds(0.5f);
        //construct hopper animation    
        animator.enabled = true;
        animator.SetTrigger("TriggerConstruct");

        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.HopperAnimationParent"));
        animator.enabled = false;

        StartCoroutine(SpawnBalls(SlingoKingdom.instance.currentGame.gameData.NumStartingSpins,HopperBallType.STANDARD_SPIN));
        // Waits long enough for SpawnBalls to finish: with 10 starting spins SpawnBalls needs 0.1
        // + 10 × 0.15 = 1.6 s, and this waits 0.15 × 11 = 1.65 s.
        yield return new WaitForSeconds(spawnInterval * (SlingoKingdom.instance.currentGame.gameData.NumStartingSpins+1));

		if (player != null)
		{
			if(NumExtraSpins > 0)
			{
				// The green balls, their game-data spins and the banner animation are not awaited,
				// so construction completes while they are still dropping in.
				StartCoroutine(SpawnBalls(NumExtraSpins,HopperBallType.EXTRA_SPIN));
				SlingoKingdom.instance.currentGame.gameData.AddExtraSpins(NumExtraSpins, SpinType.EXTRA_COIN);                       
				StartCoroutine(ExtraSpinsAnim());
			}
		}
		isSpinBtnHasBall = false;
		// Recorded so that standard balls added later appear where the first ball sits rather than
		// at SpawnPoint.
		firstBallPosition = pool[0].position;
		hopperIsConstructed = true;
        if (HopperConstructCompleteEvent != null)
            HopperConstructCompleteEvent();
    }

    private IEnumerator DeconstructAnim()
    {
        animator.enabled = true;

        //delete all ball
        while (pool.Count > 0)
        {
            Transform ballInstance = pool[0];
            pool.Despawn(ballInstance);
        }

        animator.SetTrigger("TriggerDeconstruct");

        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.HopperAnimationParentReverse"));
        animator.enabled = false;

		hopperIsConstructed = false;
    }

    void OnEnable()
    {
        // GAME_COMPLETE is heard only while the component is enabled, unlike the spinner and cheat
        // listeners, which last from Start to OnDestroy.
        EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);    
    }

    void OnDisable()
    {
        EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);    
    }

	private void OnGameComplete(IEvent e)
	{
		StartCoroutine(DeconstructAnim());   
	}
	
    public void Reset()
    {
        SlingoGame game = SlingoKingdom.instance.currentGame;
        int numBalls = game.gameData.NumStartingSpins;
        // Tops the hopper back up to the starting count. With 10 starting spins and ballCount 12,
        // SpawnBalls gets -2, spawns nothing and drops ballCount to 10; Update then despawns one
        // ball per frame until the pool is no larger than that.
        StartCoroutine(SpawnBalls(numBalls - ballCount));
        isSpinBtnHasBall = false;
    }

    public Transform GetNextSpawnPosition()
    {
        return SpawnPoint;
    }
    private void OnSpawnSpinners(IEvent evt)
    {
        var e = (SpawnSpinnersEvent)evt;
        // The earned spins are recorded at once, while the balls and game-data spins follow after
        // a half-second delay.
        SlingoKingdom.instance.currentGame.gameData.RewardedVideoSpinsEarned += e.NumSpinners;
        StartCoroutine(SpawnSpinnersSequence(e.NumSpinners));
    }

    private IEnumerator SpawnSpinnersSequence(int numSpinners)
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SpawnBalls(numSpinners, HopperBallType.FINAL_SPIN));
        SlingoGame currentGame = SlingoKingdom.instance.currentGame;
        currentGame.gameData.AddExtraSpins(numSpinners, SpinType.EXTRA_PREMIUM);
        // The state change fires right after the spawn starts, without waiting for the balls to
        // land.
        EventDispatcher.TriggerEvent(new ChangeGameStateEvent("PreSpinState"));
        yield return null;
    }


    public IEnumerator SpawnBalls(int numBalls, HopperBallType type = HopperBallType.STANDARD_SPIN)
    {
        yield return new WaitForSeconds(0.1f);
        // ballCount is raised in full before any ball appears, so it stays at least the pool size
        // during spawning and Update leaves the new balls alone.
        ballCount += numBalls;
		for (int i = 0; i < numBalls; ++i)
        {
			SetupNewBall(type);
            yield return new WaitForSeconds(spawnInterval);
        }   
    }

	private void SetupNewBall(HopperBallType ballType )
	{
		Transform prefab = BallPrefabs [ballType];
		Transform ballInstance = pool.Spawn (prefab);
		ballInstance.parent = this.transform;
		ballInstance.localScale = Vector3.one;
		Vector3 spawnPos = Vector3.zero;
		if (ballType == HopperBallType.FREE_SPIN) {
			spawnPos = FreeSpinSpawnPoint.localPosition;
		} else if (hopperIsConstructed && ballType == HopperBallType.STANDARD_SPIN && pool.Count > 0) {
			spawnPos = this.transform.InverseTransformPoint(firstBallPosition);
		} else {
			spawnPos = SpawnPoint.localPosition;
		}
		ballInstance.localPosition = spawnPos;
		UpdateCounterLabel();
		// Appended last, matching the new ball's place at the end of the pool.
		ballTypesInHopper.Add (ballType);
	}

    public IEnumerator ExplodeRemainingBalls(int score)
    {
        int poolCount = pool.Count;
        // With an empty pool there is nothing to wait for, so the flag starts true and the
        // coroutine ends at once.
        explosionsFinished = poolCount <= 0;

        if (poolCount > 0)
        {
            // After every explosion has been started, the coroutine waits until
            // OnBallExplodeComplete reports that the pool is empty.
            EventDispatcher.AddListener(SlingoEventType.BALL_EXPLODED, OnBallExplodeComplete);

            while (poolCount > 0)
            {
                // Balls explode from the newest back, 0.2 s apart, each showing the score with
                // thousands separators (12500 shows as 12,500 in English cultures).
                Transform ballInstance = pool[poolCount - 1];
                BallController ballController = ballInstance.GetComponent<BallController>();
                ballController.explosionLabel.text = string.Format("{0:N0}", score);
                StartCoroutine(ballController.Explode());
                poolCount--;
                yield return new WaitForSeconds(0.2f);
            }
        }

        while (!explosionsFinished) yield return null;
    }

    public void DespawnBall()
    {
        // Lowers the count only, never below zero; Update removes the oldest ball on a following
        // frame.
        if (ballCount > 0)
        {
            ballCount--;
        }
    }

    private void UpdateCounterLabel()
    {
        // The label counts the hopper balls plus one for a ball on the spin button, so 4 counted
        // and a loaded button show 5.
        var numSpinsBtn = isSpinBtnHasBall ? 1 : 0;
        if (counterLabel != null)
        {
            counterLabel.text = (ballCount + numSpinsBtn).ToString();
        }
    }

	public void AddFreeSpins( int numExtraSpins )
	{
		// Existing balls get nudged upward before the free-spin balls start dropping in at
		// FreeSpinSpawnPoint.
		PopBallsUp();
		StartCoroutine(SpawnBalls( numExtraSpins, HopperBallType.FREE_SPIN ) );
	}

    public bool IsSpinBtnHasBall
    {
        get { return isSpinBtnHasBall; }
        set
        {
            isSpinBtnHasBall = value;
            UpdateCounterLabel();
        }
    }

    void Update()
    {
        if (pool != null)
        {
            // Removes at most one ball per frame, the oldest, whenever the counted balls fall
            // below the pooled ones.
            if (ballCount < pool.Count)
            {
                if (pool.Count > 0)
                {
                    Transform ballInstance = pool[0];
                    pool.Despawn(ballInstance);
                    ballTypesInHopper.RemoveAt(0);

                    if(pool.Count > 0)
                    {
                        // The sound plays only if a ball is left to move into place.
                        AudioManager.instance.Play("GSKBallAppear");
                    }
                    UpdateCounterLabel();
                }
            }
        }
    }

    private void OnBallExplodeComplete(IEvent evt)
    {
        BallController ball = ((BallExplodedEvent)evt).ball;
        // Each finished explosion lowers ballCount and the pool together, so Update sees no gap to
        // act on.
        ballCount--;
        pool.Despawn(ball.transform);
        // The last explosion ends the wait in ExplodeRemainingBalls and removes this listener.
        if (pool.Count <= 0)
        {
            EventDispatcher.RemoveListener(SlingoEventType.BALL_EXPLODED, OnBallExplodeComplete);
            explosionsFinished = true;
        }
    }

	private void PopBallsUp()
	{

		List<Transform> ballPrefabs = new List<Transform>();
		// Collects every spawned ball of the three prefab pools and gives each a small upward
		// impulse.
		ballPrefabs = GetBallTransforms("PurpleBall").Concat(GetBallTransforms("GoldBall")).Concat(GetBallTransforms("GreenBall")).ToList();
		foreach (Transform ball in ballPrefabs) 
		{            
			Rigidbody2D rigidbody2D = ball.GetComponent<Rigidbody2D>();
			rigidbody2D.AddForce(new Vector2(0, 0.0015f), ForceMode2D.Impulse);
		}
	}


	private List<Transform> GetBallTransforms( string prefabKey )
	{
		// Falls back to an empty list when the prefab pool or its spawned list is null.
		var prefabPool = pool.prefabPools[prefabKey];
		if (prefabPool != null && prefabPool.spawned != null) {
			return prefabPool.spawned;
		} else {
			return new List<Transform>();
		}
	}
}
