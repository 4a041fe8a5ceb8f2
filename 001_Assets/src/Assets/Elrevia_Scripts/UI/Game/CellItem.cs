using System.Collections.Generic;
using com.pellano.slingo.engine.game;
using UnityEngine;

/// <summary>
/// The tile of one matrix cell (the engine's items on a cell are com.pellano.slingo.data.cellItems.CellItem):
/// shows its number, daub, reward, blocker and, as a DevilkinCellItem, the devilkin sitting on it.
/// </summary>
public class CellItem : DevilkinCellItem {
	public UILabel NumberLabel;
	public Animator TileAnimator;
	public CellBlockerController BlockerController;
	public SpriteLoader RewardIcon;
	public GameObject DaubMark;
	public GameObject BonusDaubMark;
	public GameObject Highlight;

	public Cell Cell { get; private set; }

	public bool IsDaubed {
		get { return Cell.IsDaubed; }
	}

	public bool IsBonusDaubed { get; set; }

	private bool hasActiveBlocker;

	/// Shows a (new or changed) cell.
	public void SetCell(Cell cell) {
		Cell = cell;
		NumberLabel.text = cell.IsVoid ? string.Empty : cell.symbol.ToString();
		hasActiveBlocker = cell.GetActiveBlockers().Count > 0;
		BlockerController.Configure(cell);
		UpdateView(false);
	}

	/// Refreshes the daub, the reward and the blocker; highlight marks a cell slingo vision or the active powerup points at.
	public void UpdateView(bool highlight) {
		List<com.pellano.slingo.data.cellItems.CellItem> rewards = Cell.getRewards();
		RewardIcon.gameObject.SetActive(rewards.Count > 0 && !Cell.IsDaubed);
		if (rewards.Count > 0) {
			RewardIcon.OnChangeState(rewards[0].ItemType.ToString());
		}

		DaubMark.SetActive(Cell.IsDaubed);
		BonusDaubMark.SetActive(IsBonusDaubed);
		Highlight.SetActive(highlight && Cell.IsDaubable());

		bool blockerActive = Cell.GetActiveBlockers().Count > 0;
		if (hasActiveBlocker && !blockerActive) {
			BlockerController.Break(Cell);
		}
		else if (blockerActive) {
			BlockerController.IsDaubable = highlight;
			BlockerController.Configure(Cell);
		}
		hasActiveBlocker = blockerActive;
	}
}
