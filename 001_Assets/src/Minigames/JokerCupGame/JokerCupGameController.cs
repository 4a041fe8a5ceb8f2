/*
 * Runs a shell-game minigame in which the player bets part of the score and then guesses which cup
 * hides the ball. Start keeps the cup colliders off and plays the intro. The base class's bet
 * buttons call StartGame, which shuffles the cups, may move the ball, and then turns the colliders
 * on. A cup click turns them off again and starts the end sequence: reveal the ball, apply the bet
 * to the score, show the callout, then Dismiss. currentBallPosition carries the ball from the
 * shuffle to the reveal, and isWin carries the guess to the payout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;
using DG.Tweening;


public class JokerCupGameController : StandardMiniGame
{
	public GameObject cupCollidersParent;
	public GameObject dialog;
	public float fadeInOutTime = 0.5f;

	public Animator gameAnimator;

	/// <summary>
	/// Signed score change from this round: +pointsBet on a win, -pointsBet on a loss. It is set in
	/// ApplyResults and shown in the callout.
	/// </summary>
	int betWinnings;
	/// <summary>
	/// The ball starts under the centre cup. PlayCupActionSequence is the only place that moves it.
	/// </summary>
	BallPosition currentBallPosition = BallPosition.CENTER;
	Collider[] cupColliders;

	bool isWin;

	/// <summary>
	/// Indexed by the integer value of JCGState, so the list order must match the enum order.
	/// </summary>
	public List<GameObject> jcgStates = new List<GameObject>();

	WinLossCallout endResultAnim;

	protected override string upsightGameCode { get { return "ShellMG"; } }
	
	#region Mono Messages
	/// <summary>
	/// This runs after the base Awake has reset miniGameType to NONE, so the CUP value set here is
	/// the one that stays.
	/// </summary>
	public void Start()
	{
		miniGameType = MiniGameType.CUP;
		AddButtonEventListeners();

		cupColliders = cupCollidersParent.GetComponentsInChildren< Collider >();
		DisableCupColliders();

		StartIntro();
	}
	#endregion
	
	#region Cup Collider Methods
	/// <summary>
	/// Each cup handler records whether the guess matches the ball, then turns the colliders off so
	/// a second click cannot start another end sequence.
	/// </summary>
	public void OnLeftCupClick()
	{
		isWin = currentBallPosition == BallPosition.LEFT;
		DisableCupColliders();
		PlayEndSequence();
	}
	
	public void OnRightCupClick()
	{
		isWin = currentBallPosition == BallPosition.RIGHT;
		DisableCupColliders();
		PlayEndSequence();
	}
	
	public void OnCenterCupClick()
	{
		isWin = currentBallPosition == BallPosition.CENTER;
		DisableCupColliders();
		PlayEndSequence();
	}
	#endregion
	
	
	#region Main Event Sequence
	public void PlayEndSequence()
	{
		AudioManager.instance.Play("GSKMinigameCupsChooseCup");
		StartCoroutine( PlayEndSequenceCoroutine() );
	}

	public IEnumerator PlayEndSequenceCoroutine()
	{
		// The score and audio are only updated after the reveal animation and its one-second hold
		// have finished.
		yield return StartCoroutine(RevealBall());

		ApplyResults();
		SetStateObject(JCGState.OUTRO);
		AudioManager.instance.Stop("GSKMinigameMusicLoop");
		if (isWin)
		{
			AudioManager.instance.Play("GSKMinigameCupsWin");
			WinGame();
		}
		else
		{
			AudioManager.instance.Play("GSKMinigameCupsLose");
			LoseGame();
		}

		MiniGameResult result = isWin ? MiniGameResult.WIN : MiniGameResult.LOSE;
		// earningsPercentage is the chosen button value, so a 25% bet shows 25 in the callout.
		ShowEndResultAnim((int)earningsPercentage, betWinnings, result);
		yield return new WaitForSeconds(0.5f);

		// This is started without being awaited, so the fade begins while this coroutine finishes.
		StartCoroutine(Dismiss());
	}

	void ShowEndResultAnim(int earnings, int pointGainOrLoss, MiniGameResult result)
	{
		gameAnimator.Play("Exit");
		Transform parent = UIManager.instance.wildAnimationPanel.transform;
		// Loads the shared callout prefab and places it under the wild-animation panel at unit
		// scale. If the prefab has no WinLossCallout, nothing more is configured.
		GameObject prefabInstance = (GameObject)Instantiate(Resources.Load(WinLossCallout.prefabPath));
		endResultAnim = prefabInstance.GetComponent<WinLossCallout>();
		
		if (endResultAnim != null)
		{
			endResultAnim.transform.parent = parent;
			endResultAnim.transform.localScale = Vector3.one;
			StartCoroutine(endResultAnim.Configure(earnings, pointGainOrLoss, result));
		}
	}

	public IEnumerator RevealBall()
	{
		AudioManager.instance.Play("GSKMinigameCupsReveal");
		// An empty animState means no reveal branch matched, and in that case the coroutine ends
		// without waiting.
		string animState = string.Empty;
		
		switch(currentBallPosition)
		{
		case BallPosition.LEFT:
			animState = "RevealLeft";
			SetStateObject(JCGState.REVEAL_LEFT);
			break;
		case BallPosition.CENTER:
			SetStateObject(JCGState.REVEAL_CENTER);
			animState = "RevealMiddle";
			break;
		case BallPosition.RIGHT:
			animState = "RevealRight";
			SetStateObject(JCGState.REVEAL_RIGHT);
			break;
		}
		
		if (animState != string.Empty)
		{
			gameAnimator.Play(animState);
			float delayToSeeResult = 1f;
			// Animator.Play only takes effect on the next update, so this waits a frame before
			// reading the clip length. Otherwise the length of the previous state would be read.
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(gameAnimator.GetCurrentAnimatorStateInfo(0).length + delayToSeeResult);
		}
	}

	protected override IEnumerator ProcessSkip()
	{
		// If the player cannot afford the skip, CheckSkipGame pushes the get-more-coins dialog and
		// this coroutine ends without dismissing.
		bool canSkip = CheckSkipGame();
		
		if (canSkip)
		{
			// Percent 0 and value -1000 pick the callout's skip layout. The -1000 matches
			// SKIP_COST, as does the economy event below, so keep them in step.
			ShowEndResultAnim(
				0,
				-1000,
				MiniGameResult.SKIP
				);
			yield return new WaitForSeconds(1.5f);
			
			// SKIP_COST coins are deducted under the "minigame" reason. The two events that follow
			// make listeners refresh the coin display and the player stats.
			Dictionary<string, int> currency = new Dictionary<string, int>
			{
				{ CurrencyType.COINS.ToString(), SKIP_COST }
			};

			NetworkWrapper.Instance.ReduceCurrency(currency, "minigame");
			
			// refresh coins amount
			com.pellano.slingo.events.EventDispatcher.TriggerEvent(
				new com.pellano.slingo.events.ImpliedCurrencyChangedEvent());
			
			com.pellano.slingo.events.EventDispatcher.TriggerEvent(
				new com.pellano.slingo.events.PlayerStatsChangedEvent(CollectRewardType.None));
			
			DrareVanManager.Instance.DispatchEconomyEvent(DrareVanManager.EconomyEventType.ECONOMY_TYPE_COINS, "minigame", -1000);
			
			StartCoroutine(Dismiss());
		}
	}
	#endregion
	
	#region Minigame Methods
	/// <summary>
	/// Activates only the child whose index equals the state and deactivates all the others. A
	/// state index past the end of the list leaves every child inactive.
	/// </summary>
	public void SetStateObject (JCGState state)
	{
		for (int i = 0; i < jcgStates.Count; i++)
		{
			if (i == (int) state)
			{
				jcgStates[i].SetActive (true);
			}
			else
			{
				jcgStates[i].SetActive (false);
			}
		}
	}

	public void StartIntro()
	{
		SetStateObject(JCGState.INTRO);
		AudioManager.instance.Play("GSKMinigameCupsIntro");
		AudioManager.instance.Play("GSKMinigameMusicLoop");
		
		InitGame();
	}

	public override void StartGame()
	{
		base.StartGame();
		SetStateObject(JCGState.JOKER_LOOP);
		StartCoroutine(PlayCupActionSequence());
	}

	public override void WinGame()
	{
		base.WinGame();
	}

	public override void LoseGame()
	{
		base.LoseGame();
	}
	#endregion
	
	#region Gameplay Helper Methods
	/// <summary>
	/// Each action pairs the centre cup with one side. Its ball is swapped between ballPosition01
	/// and ballPosition02, and length is the wait after animName plays.
	/// </summary>
	readonly CupAction[] cupActionsList = new CupAction[]
	{
		new CupAction
		{
			animName = "LoopResultRight",
			ballPosition01 = BallPosition.CENTER,
			ballPosition02 = BallPosition.RIGHT,
			sound = "GSKMinigameCupsMovementRightIOS",
			length = 1.04f
		},
		new CupAction
		{
			animName = "LoopResultMiddle",
			ballPosition01 = BallPosition.CENTER,
			ballPosition02 = BallPosition.CENTER,
			sound = "GSKMinigameCupsMovementMiddleIOS",
			length = 1.09f
		},
		new CupAction
		{
			animName = "LoopResultLeft",
			ballPosition01 = BallPosition.CENTER,
			ballPosition02 = BallPosition.LEFT,
			sound = "GSKMinigameCupsMovementLeftIOS",
			length = 1.24f
		}
	};

	IEnumerator PlayCupActionSequence()
	{
		SetStateObject(JCGState.MAGIC);
		string animState = "Selected";
		gameAnimator.Play(animState);
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(gameAnimator.GetCurrentAnimatorStateInfo(0).length);
		
		// Next() is never negative, so the index is always 0, 1 or 2, choosing one action per
		// round.
		int actionIndex = RandomProvider.GetThreadRandom().Next() % cupActionsList.Length;
		CupAction action = cupActionsList[actionIndex];
		
		AudioManager.instance.Play(action.sound);
		int loopIndex = 1;
		animState = "Loop" + loopIndex;
		gameAnimator.Play(animState);
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(gameAnimator.GetCurrentAnimatorStateInfo(0).length);
		
		loopIndex = 2;
		animState = "Loop" + loopIndex;
		gameAnimator.Play(animState);
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(gameAnimator.GetCurrentAnimatorStateInfo(0).length);

		// The ball swaps between the action's two cups only when it sits in one of them. For
		// example, with the ball at CENTER and the "Right" action, it moves to RIGHT; with the
		// ball at LEFT and the same action, it stays at LEFT. The "Middle" action never moves it.
		if (currentBallPosition == action.ballPosition01)
		{
			currentBallPosition = action.ballPosition02;
		}
		else if (currentBallPosition == action.ballPosition02)
		{
			currentBallPosition = action.ballPosition01;
		}
		
		gameAnimator.Play(action.animName);
		// The hard-coded action length plus 0.4 s is used here instead of the Animator state
		// length.
		yield return new WaitForSeconds(action.length + 0.4f);
		
		AudioManager.instance.Play("GSKMinigameCupsChooseVO");
		SetStateObject(JCGState.PICK_A_CUP);
		// Colliders are enabled only after the whole shuffle, so clicks during the animation do
		// nothing.
		EnableCupColliders();
	}
	
	#endregion

	#region Cup Collider / End Result Methods
	void EnableCupColliders()
	{
		foreach (Collider collider in cupColliders)
		{
			collider.enabled = true;
		}
	}

	void DisableCupColliders()
	{
		foreach (Collider collider in cupColliders)
		{
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Example: a score of 1234 with a 25% bet gives pointsBet 308. A win adds 308 and a loss
	/// subtracts 308.
	/// </summary>
	void ApplyResults()
	{
		if (isWin)
		{
			betWinnings = pointsBet;
		}
		else
		{
			betWinnings = -pointsBet;
		}

		SlingoKingdom.instance.currentGame.gameData.AddScore(betWinnings, false, false);
	}
	#endregion

	#region Dismissal
	IEnumerator Dismiss()
	{
		// Fades the panel alpha from 1 to 0, then pops the popup, clears the matrix's minigame
		// flag and reports result, which was set by WinGame, LoseGame or OnSkipGame.
		yield return StartCoroutine( Fade(1, 0) );
		
		PopupManager.Instance.RequestPop(gameObject, true);
		UIManager.instance.matrixController.IsPlayingMinigame = false;

		EventDispatcher.TriggerEvent(new MinigameCompleteEvent(MiniGameType.CUP, pointsBet, result));
	}
	
	/// <summary>
	/// Lerps UIPanel.alpha over fadeInOutTime seconds of frame time. If there is no UIPanel, the
	/// coroutine returns immediately.
	/// </summary>
	IEnumerator Fade(float start, float end)
	{
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();

		if (panel != null)
		{
			float time = 0;
			while(time < fadeInOutTime)
			{
				float factor = time/fadeInOutTime;
				float newAlpha = Mathf.Lerp(start, end, factor);
				// This check repeats each frame because the panel can be destroyed mid-fade. In
				// that case the fade stops.
				if ( panel != null )
				{
					panel.alpha = newAlpha;
				}
				else 
				{
					yield break;
				}
				time += Time.deltaTime;
				yield return null;
			}
			
			// The loop exits before the factor reaches 1, so the end alpha is set exactly here.
			if (panel != null) 
			{
				panel.alpha = end;
			}
		}
	}
	#endregion
}
