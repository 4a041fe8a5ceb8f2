using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.events;

/// <summary>
/// One reel of the reel set: spins, shows the symbol it lands on, and remembers whether it can still daub (IsUseable)
/// or has daubed (IsUsed).
/// </summary>
public class ReelItem : MonoBehaviour
{
	public UILabel label;
	public SpriteLoader symbolSprite;
	public UISprite background;
	public GameObject scrim;
	public GameObject rocket;
	public Animator reelAnimator;
	public Animator LabelAnimator;

	public SymbolData Symbol { get; set; }
	public int ReelIndex { get; private set; }
	public bool IsSpinning { get; private set; }
	public bool IsUseable { get; set; }
	public bool IsUsed { get; set; }
	public Color BaseColor { get; set; }

	private bool isEnabled = true;
	private ReelSpinType reelSpinType = ReelSpinType.NORMAL;
	private FbUserInfo friendData;

	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			label.alpha = value ? 1f : 0.5f;
		}
	}

	public void Initialize()
	{
		Symbol = null;
		IsUseable = false;
		IsUsed = false;
		IsSpinning = false;
		friendData = null;
		background.color = BaseColor;
		label.text = string.Empty;
		rocket.SetActive(false);
		SetScrim(false);
	}

	/// Sets the symbol the next spin lands on.
	public void Configure(SymbolData symbol, bool isUseable, int reelIndex)
	{
		Symbol = symbol;
		IsUseable = isUseable;
		IsUsed = false;
		ReelIndex = reelIndex;
		friendData = null;

		if (symbol.symbolType == SymbolType.SYM_FRIENDLY_JOKER)
		{
			List<FbUserInfo> friends = SlingoKingdom.instance.currentPlayer.facebookData != null ? SlingoKingdom.instance.currentPlayer.facebookData.AppFriends : null;
			if (friends != null && friends.Count > 0)
			{
				friendData = friends[RandomProvider.GetThreadRandom().Next(friends.Count)];
				EventDispatcher.TriggerEvent(new FriendJokerCreatedEvent(friendData));
			}
		}
	}

	public void SetReelSpinType(ReelSpinType type)
	{
		reelSpinType = type;
	}

	public IEnumerator Spin(float duration, bool isBonusSpin)
	{
		IsSpinning = true;
		rocket.SetActive(false);
		reelAnimator.SetTrigger(reelSpinType.ToString());

		yield return new WaitForSeconds(duration);

		ShowSymbol();
		reelAnimator.SetTrigger(isBonusSpin ? "BonusStop" : "Stop");
		IsSpinning = false;
	}

	/// The devilkin flipped a cell of this reel's column: replay the landing so the player sees the reel again.
	public void ShowFlippedReel()
	{
		reelAnimator.SetTrigger("Flip");
	}

	public void SetScrim(bool show)
	{
		scrim.SetActive(show);
	}

	public void RocketAppear()
	{
		rocket.SetActive(true);
	}

	/// Fires the rocket at an undaubed cell of this reel's column.
	public IEnumerator PlayRocketAnim()
	{
		EventDispatcher.TriggerEvent(new RocketStartEvent());

		MatrixController matrixController = UIManager.instance.matrixController;
		com.pellano.slingo.engine.game.Cell cell = SlingoKingdom.instance.currentGame.matrix.GetRandomUndaubedCell(ReelIndex);
		if (cell != null)
		{
			Vector3 target = matrixController.GetCellItemFromGridPosition(new Vector2(cell.coordinates.x, cell.coordinates.y)).transform.position;
			float duration = 0.5f;
			Vector3 start = rocket.transform.position;
			for (float time = 0f; time < duration; time += Time.deltaTime)
			{
				rocket.transform.position = Vector3.Lerp(start, target, time / duration);
				yield return null;
			}

			bool hadBlocker = SlingoKingdom.instance.currentGame.matrix.HasActiveCellBlocker(cell);
			matrixController.ApplyDaubResult(cell, Symbol, null);
			if (hadBlocker && !SlingoKingdom.instance.currentGame.matrix.HasActiveCellBlocker(cell))
			{
				EventDispatcher.TriggerEvent(new BlockerDestroyedByRocketEvent());
			}
			rocket.transform.position = start;
		}

		rocket.SetActive(false);
		IsUseable = false;
		IsUsed = true;
		SetScrim(true);
		EventDispatcher.TriggerEvent(new RocketCompleteEvent());
	}

	public FbUserInfo GetFriendData()
	{
		return friendData;
	}

	private void ShowSymbol()
	{
		background.color = BaseColor;
		if (Symbol == null)
		{
			label.text = string.Empty;
			return;
		}

		// a number shows its value; any other symbol (joker, coins...) its name, as its sprite state does
		label.text = Symbol.symbolType == SymbolType.SYM_NUMBER ? Symbol.ToString() : Symbol.symbolType.ToString().Substring(4).Replace('_', ' ');
		symbolSprite.OnChangeState(Symbol.symbolType.ToString());
	}
}
