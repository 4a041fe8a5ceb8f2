/*
 * Provides the shared base for bet-then-play minigames. It wires the 10/25/50% and skip buttons,
 * turns a chosen percentage into pointsBet, and calls the subclass's StartGame. Subclasses call
 * InitGame when they appear, WinGame or LoseGame when they finish, and implement ProcessSkip.
 * Those calls set the protected result field and send analytics under upsightGameCode. Skip
 * affordability counts the player's coins plus coins gained in the current game but not yet
 * reported.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;

public abstract class StandardMiniGame : MonoBehaviour
{
	public const int SKIP_COST = 1000;
	public GameObject perc10Btn;
	public GameObject perc25Btn;
	public GameObject perc50Btn;
	public GameObject skipGameBtn;

	/// <summary>
	/// Holds the three percentage buttons plus the skip button. It is filled by
	/// AddButtonEventListeners, which must run before DisableAllButtons.
	/// </summary>
	GameObject[] betButtons;

	protected MiniGameResult result;
	protected MiniGameType miniGameType;

	protected int pointsBet;
	protected float earningsPercentage;

	protected abstract string upsightGameCode { get; }

	#region Event Handling
	public void AddButtonEventListeners()
	{
		UIEventListener.Get(skipGameBtn).onClick += OnSkipGame;
		UIEventListener.Get(perc10Btn).onClick += On10Percent;
		UIEventListener.Get(perc25Btn).onClick += On25Percent;
		UIEventListener.Get(perc50Btn).onClick += On50Percent;
		betButtons = new GameObject[]{perc10Btn, perc25Btn, perc50Btn, skipGameBtn};

		// We cant afford the skip, grey it out
		if (SlingoKingdom.instance.currentPlayer.Coins + SlingoKingdom.instance.currentGame.gameData.UnreportedCoinsGained < SKIP_COST)
		{
			skipGameBtn.GetComponent<UIButton>().isEnabled = false;
		}
	}
	#endregion

	#region Mono Messages
	/// <summary>
	/// Awake runs before any Start, so a subclass that sets miniGameType in Start keeps its own
	/// value.
	/// </summary>
	public void Awake()
	{
		miniGameType = MiniGameType.NONE;
		pointsBet = 0;
	}
	#endregion

	#region Mini Game Actions
	public virtual void InitGame()
	{
		DrareVanManager.Instance.CustomEvent(
			DataManager.Instance.CurrentLevelId,
			upsightGameCode,
			"Appeared"
			);
		
		EventDispatcher.TriggerEvent(new MinigameStartEvent());
	}

	public virtual void StartGame()
	{
		// Don't need to add anything to base until we start adding things shared between all minigames
	}

	public virtual void LoseGame()
	{
		result = MiniGameResult.LOSE;
		DrareVanManager.Instance.CustomEvent(
			DataManager.Instance.CurrentLevelId,
			upsightGameCode,
			"Lost"
			);
	}

	public virtual void WinGame()
	{
		result = MiniGameResult.WIN;
		DrareVanManager.Instance.CustomEvent(
			DataManager.Instance.CurrentLevelId,
			upsightGameCode,
			"Won"
			);
	}

	/// <summary>
	/// Uses the same coin test as the skip-button greying. On failure it pushes the get-more-coins
	/// dialog and returns false.
	/// </summary>
	public virtual bool CheckSkipGame()
	{
		if (SlingoKingdom.instance.currentPlayer.Coins + SlingoKingdom.instance.currentGame.gameData.UnreportedCoinsGained < SKIP_COST)
		{
			PopupManager.Instance.RequestPushDialog(DialogType.GET_MORE_COINS);
			return false;
		}
		return true;
	}
	#endregion

	#region Implementation Method
	protected abstract IEnumerator ProcessSkip();
	#endregion

	#region Button Handling
	/// <summary>
	/// Disables every bet and skip button except visualException, using BetButton.Disable when that
	/// component exists and UIButton otherwise. The pressed button stays looking enabled, but its
	/// collider is turned off.
	/// </summary>
	protected void DisableAllButtons(GameObject visualException)
	{
		int buttonsCount = betButtons.Length;
		for (int i = 0; i < buttonsCount; ++i)
		{
			GameObject curButton = betButtons[i];
			if (visualException != curButton)
			{
				BetButton customButton = curButton.GetComponent<BetButton>();
				if (customButton != null)
				{
					customButton.Disable();
				}
				else
				{
					curButton.GetComponent<UIButton>().isEnabled = false;	
				}
			}
		}
		// disable collider aswell so player doesn't get impatient 
		// and press multiple buttons by accident
		visualException.GetComponent<UIButton>().isEnabled = true;
		visualException.GetComponent<Collider>().enabled = false;
	}
	#endregion

	#region Percentage Button Callbacks
	protected void OnSkipGame(GameObject sender)
	{
		DisableAllButtons(sender);
		AudioManager.instance.Play("GSKCoinSpinSelect");
		
		DrareVanManager.Instance.CustomEvent(
			DataManager.Instance.CurrentLevelId,
			upsightGameCode,
			"OptOut",
			SKIP_COST.ToString()
			);
		
		if (TutorialManager.Instance.IsTutorialConstructed && DataManager.Instance.CurrentLevelId == "L4")
		{
			TutorialManager.Instance.PlayNextTutorial();
		}
		// result must be SKIP before ProcessSkip runs, because the subclass dismissal reports it.
		result = MiniGameResult.SKIP;
		StartCoroutine(ProcessSkip());
	}

	protected void On10Percent(GameObject sender)
	{
		DisableAllButtons(perc10Btn);
		OnPercentButton(10);
	}

	protected void On25Percent(GameObject sender)
	{
		DisableAllButtons(perc25Btn);
		OnPercentButton(25);
	}

	protected void On50Percent(GameObject sender)
	{
		DisableAllButtons(perc50Btn);
		OnPercentButton(50);
	}
	
	/// <summary>
	/// On level L4 with the tutorial built, any bet choice advances the tutorial.
	/// </summary>
	protected void OnPercentButton(float buttonValue)
	{
		if (TutorialManager.Instance.IsTutorialConstructed 
		    && DataManager.Instance.CurrentLevelId == "L4")
		{
			TutorialManager.Instance.PlayNextTutorial();
		}
		AudioManager.instance.Play("GSKCoinSpinSelect");
		earningsPercentage = buttonValue;
		int totalCoins = SlingoKingdom.instance.currentGame.gameData.GetCurrentScore();
		// The bet is floored. Example: a score of 1234 at 25% gives 308.5, which becomes 308. A
		// score of 0 gives a bet of 0.
		pointsBet = Mathf.FloorToInt(totalCoins * (earningsPercentage/100));

		// earningsPercentage and pointsBet are set before StartGame, so the subclass sees the
		// final bet.
		StartGame();
		
		DrareVanManager.Instance.CustomEvent(
			DataManager.Instance.CurrentLevelId,
			upsightGameCode,
			"Bet",
			((int)buttonValue).ToString() + "%"
			);
	}
	#endregion
}
