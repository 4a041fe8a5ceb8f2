using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using com.pellano.slingo.game;

/// <summary>
/// The view of the slingo matrix: a CellItem tile per cell of the game's matrix. Applies the daubs (with a reel symbol
/// or a powerup) and what they bring: cell rewards, blocker hits, devilkins, slingo animations, the bonus and cascade boards.
/// </summary>
public class MatrixController : GameElementController {
	public MatrixGrid matrixGrid;
	public CellItem cellItemPrefab;
	public Animator animator;
	public GameObject slingoVisionAnim;
	public GameObject coinRewardPrefab;
	public List<Color> regionColors;

	public bool isSlingoVision;

	public bool IsPlayingMinigame { get; set; }

	public bool IsEnemyMatrix { get; set; }

	public DaubResult LastDaubResult { get; private set; }

	/// The debug panel's cell reward cheat (CellRewardCheat): the next daubed cell gives this reward too (REW_NONE: none).
	public CellItemType NextDaubReward { get; set; }

	protected SlingoGame game;
	protected CellItem[,] cellItems;

	private int slingoCountThisSpin;
	private GameObject devilkinDouserGame;

	protected override float ConstructDelay {
		get { return 0.5f; }
	}

	private void OnEnable() {
		EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
	}

	private void OnDisable() {
		EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
	}

	#region Construction

	public void Initialize(SlingoGame game) {
		this.game = game;
		IsPlayingMinigame = false;
		LastDaubResult = null;
		matrixGrid.Initialize(game);

		if (cellItems != null) {
			foreach (CellItem oldItem in cellItems) {
				Destroy(oldItem.gameObject);
			}
		}

		int numCols = game.matrix.matrixData.numCols;
		int numRows = game.matrix.matrixData.numRows;
		cellItems = new CellItem[numCols, numRows];

		// the grid lays its children out row by row
		cellItemPrefab.gameObject.SetActive(true);
		for (int row = 0; row < numRows; row++) {
			for (int col = 0; col < numCols; col++) {
				CellItem item = NGUITools.AddChild(matrixGrid.gameObject, cellItemPrefab.gameObject).GetComponent<CellItem>();
				item.name = "Cell_" + col + "_" + row;
				item.SetCell(game.matrix.matrixData.cellSet.getCell(col, row));
				cellItems[col, row] = item;
			}
		}
		cellItemPrefab.gameObject.SetActive(false);
		matrixGrid.GetComponent<UIGrid>().Reposition();

		UpdateMatrix();
	}

	protected override IEnumerator PlayConstructAnim() {
		yield return new WaitForSeconds(ConstructDelay);
		animator.enabled = true;
		animator.SetTrigger("TriggerConstruct");
		yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.MatixAnimationParent"));
		animator.enabled = false;
	}

	private void OnGameComplete(IEvent e) {
		StartCoroutine(DeconstructAnim());
	}

	private IEnumerator DeconstructAnim() {
		animator.enabled = true;
		animator.SetTrigger("TriggerDeconstruct");
		yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.MatixAnimationParentReverse"));
		animator.enabled = false;
		EventDispatcher.TriggerEvent(new MatrixDeconstructCompleteEvent());
	}

	public Color GetCurrentRegionColor() {
		int mapIndex = DataManager.Instance.GetMapIdForLevel(game.gameData.LevelId) - 1;
		return (mapIndex >= 0 && mapIndex < regionColors.Count) ? regionColors[mapIndex] : Color.white;
	}

	#endregion

	#region Cells

	public Cell GetCellFromGridPosition(Vector2 gridPosition) {
		return game.matrix.matrixData.cellSet.getCell((int)gridPosition.x, (int)gridPosition.y);
	}

	public CellItem GetCellItemFromGridPosition(Vector2 gridPosition) {
		return cellItems[(int)gridPosition.x, (int)gridPosition.y];
	}

	/// Also true off the board (a press on the grid's edge).
	public bool IsVoidCell(Vector2 gridPosition) {
		Cell cell = GetCellFromGridPosition(gridPosition);
		return cell == null || cell.IsVoid;
	}

	/// Whether the active powerup (super joker, fireworks, blocker breaker), or else a reel, can daub the cell.
	public bool IsDaubable(Vector2 gridPosition) {
		Cell cell = GetCellFromGridPosition(gridPosition);
		if (cell == null || !cell.IsDaubable()) {
			return false;
		}

		PowerupManager powerupManager = SlingoKingdom.instance.powerupManager;
		if (!IsEnemyMatrix && (powerupManager.IsActivePowerup(PowerupType.PUP_SUPER_JOKER)
			|| powerupManager.IsActivePowerup(PowerupType.PUP_FIREWORKS_BOX) || powerupManager.IsActivePowerup(PowerupType.PUP_FIREWORKS_BOX_PREMIUM))) {
			return true;
		}
		if (!IsEnemyMatrix && powerupManager.IsActivePowerup(PowerupType.PUP_BLOCKER_BREAKER)) {
			return game.matrix.HasActiveCellBlocker(cell);
		}

		foreach (ReelItem reelItem in ReelSet.GetReelItemsList()) {
			if (reelItem.IsUseable && game.matrix.getUndaubedCellsBySymbol(reelItem.Symbol, reelItem.ReelIndex).Contains(cell)) {
				return true;
			}
		}
		return false;
	}

	/// Whether a reel symbol can daub a cell of its column (a rocket fires by itself).
	public bool CheckSymbolDaubable(SymbolData symbol, int columnIndex) {
		return symbol != null && symbol.symbolType != SymbolType.SYM_ROCKET && game.matrix.getUndaubedCellsBySymbol(symbol, columnIndex).Count > 0;
	}

	public bool HasActiveBlocker(Vector2 gridPosition) {
		return game.matrix.HasActiveCellBlocker(GetCellFromGridPosition(gridPosition));
	}

	public bool HasActiveBlockers() {
		foreach (Cell cell in game.matrix.matrixData.cellSet.getCells()) {
			if (game.matrix.HasActiveCellBlocker(cell)) {
				return true;
			}
		}
		return false;
	}

	public bool HasPests() {
		return game.matrix.matrixData.PestCells.Count > 0;
	}

	public void PressTile(Vector2 gridPosition) {
		GetCellItemFromGridPosition(gridPosition).TileAnimator.SetTrigger("Press");
	}

	public void PlayInvalidDaubAnim(Vector2 gridPosition) {
		GetCellItemFromGridPosition(gridPosition).TileAnimator.SetTrigger("Invalid");
	}

	/// Refreshes every tile: daubs, blockers, the devilkins on the board, and the slingo vision highlights.
	public void UpdateMatrix() {
		List<Cell> highlighted = isSlingoVision ? GetSlingoVisionCells() : new List<Cell>();
		foreach (CellItem item in cellItems) {
			item.UpdateView(highlighted.Contains(item.Cell));

			DevilkinPest pest;
			if (game.matrix.matrixData.PestCells.TryGetValue(item.Cell.coordinates, out pest)) {
				if (item.GetDevilkinId() != pest.GetId()) {
					item.AddDevilkin(pest.GetId());
				}
			} else {
				item.RemoveDevilkin(true, false);
			}
		}
		UpdatePowerupDaubableCells();
	}

	/// Marks the blockers the blocker breaker can take.
	public virtual void UpdatePowerupDaubableCells() {
		bool breakerActive = SlingoKingdom.instance.powerupManager.IsActivePowerup(PowerupType.PUP_BLOCKER_BREAKER);
		foreach (CellItem item in cellItems) {
			item.BlockerController.IsDaubable = breakerActive && game.matrix.HasActiveCellBlocker(item.Cell);
		}
	}

	/// The cells a powerup can take, or the best cell of each reel that can daub.
	private List<Cell> GetSlingoVisionCells() {
		List<Cell> cells = new List<Cell>();
		foreach (Cell cell in game.matrix.matrixData.cellSet.getCells()) {
			if (IsDaubable(new Vector2(cell.coordinates.x, cell.coordinates.y))) {
				cells.Add(cell);
			}
		}

		PowerupManager powerupManager = SlingoKingdom.instance.powerupManager;
		if (powerupManager.IsActivePowerup(PowerupType.PUP_SUPER_JOKER) || powerupManager.IsActivePowerup(PowerupType.PUP_BLOCKER_BREAKER)) {
			return cells;
		}

		List<Cell> bestCells = new List<Cell>();
		foreach (ReelItem reelItem in ReelSet.GetReelItemsList()) {
			Cell best = reelItem.IsUseable ? game.matrix.FindBestUndaubedCell(game.matrix.getUndaubedCellsBySymbol(reelItem.Symbol, reelItem.ReelIndex)) : null;
			if (best != null && cells.Contains(best)) {
				bestCells.Add(best);
			}
		}
		return bestCells;
	}

	public void StartSlingoVisionAnim() {
		slingoVisionAnim.SetActive(true);
	}

	public void StopSlingoVisionAnim() {
		slingoVisionAnim.SetActive(false);
	}

	#endregion

	#region Daubs

	public void ApplyDaubResult(Vector2 gridPosition) {
		ApplyDaubResult(GetCellFromGridPosition(gridPosition));
	}

	/// Daubs a cell with the active cell powerup (super joker, blocker breaker) or else with the reel it matches.
	public void ApplyDaubResult(Cell cell) {
		Powerup powerup = GetUsedPowerupByCell(cell);
		SymbolData symbol = powerup == null ? ReelSet.UseReelByCell(cell) : null;
		ApplyDaubResult(cell, symbol, powerup);
	}

	public void ApplyDaubResult(Cell cell, SymbolData symbol, Powerup powerup) {
		DaubResult result = game.daubCell(cell, symbol, powerup);
		LastDaubResult = result;
		CellItem item = cellItems[cell.coordinates.x, cell.coordinates.y];

		if (result.ResultType == DaubResultType.DAUB_NORMAL) {
			game.AddDaubResultScore(result);
			item.TileAnimator.SetTrigger("Daub");
			if (NextDaubReward != CellItemType.REW_NONE) {
				int value;
				game.gameData.GameSymbolDefaultValues.TryGetValue(NextDaubReward == CellItemType.REW_FREE_SPINS ? SymbolType.SYM_FREE_SPIN : SymbolType.SYM_COINS, out value);
				cell.items.Add(new com.pellano.slingo.data.cellItems.CellItemReward(NextDaubReward, value));
				NextDaubReward = CellItemType.REW_NONE;
			}
			ApplyCellReward(item);

			if (result.NumPatternsCompleted > 0) {
				bool isBounce = slingoCountThisSpin > 0;
				slingoCountThisSpin += result.NumPatternsCompleted;
				PlaySlingoAnimAndSound(GetCompletedPatternCellItems(result.NumPatternsCompleted), result.NumPatternsCompleted, isBounce);
			}
		} else if (result.ResultType == DaubResultType.DAUB_BLOCKER) {
			item.TileAnimator.SetTrigger("BlockerHit");
		}

		ReelSet.ReevaluateDaubable();
		UpdateMatrix();
		EventDispatcher.TriggerEvent(new DaubFinishedEvent());
	}

	public virtual Powerup GetUsedPowerupByCell(Cell cell) {
		return SlingoKingdom.instance.powerupManager.UsePowerupByCell(cell);
	}

	/// Collects the rewards of a cell just daubed: coins fly to the top bar, free spins go to the hopper.
	public virtual void ApplyCellReward(CellItem ci) {
		foreach (com.pellano.slingo.data.cellItems.CellItem item in ci.Cell.getRewards()) {
			com.pellano.slingo.data.cellItems.CellItem reward = item;
			com.pellano.slingo.data.cellItems.CellItemMysteryReward mystery = item as com.pellano.slingo.data.cellItems.CellItemMysteryReward;
			if (mystery != null) {
				if (mystery.Reward == null) {
					mystery.ResolveReward();
				}
				reward = mystery.Reward;
				RewardType rewardType = reward.ItemType == CellItemType.REW_COINS ? RewardType.REW_COINS : RewardType.REW_SPINNERS;
				EventDispatcher.TriggerEvent(new MysteryBoxEvent(rewardType, (int)reward.Value));
			}

			int value = (int)reward.Value;
			if (reward.ItemType == CellItemType.REW_COINS) {
				GameObject coin = (GameObject)Instantiate(coinRewardPrefab);
				coin.transform.SetParent(UIManager.instance.wildAnimationPanel.transform, false);
				coin.transform.position = ci.transform.position;
				RewardCollector collector = coin.GetComponent<RewardCollector>();
				collector.rewardType = CollectRewardType.Coin;
				collector.value = value;
				collector.GameStateOrigin = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
			} else if (reward.ItemType == CellItemType.REW_FREE_SPINS) {
				game.gameData.AddExtraSpins(value, SpinType.REGULAR);
				UIManager.instance.hopperController.AddFreeSpins(value);
			}
		}
	}

	/// Auto dauber: daubs the best cell of each reel that can daub, one after the other, through the daub state.
	public IEnumerator AutoDaub(float delay) {
		foreach (ReelItem reelItem in ReelSet.GetReelItemsList()) {
			if (!reelItem.IsUseable) {
				continue;
			}

			Cell cell = game.matrix.FindBestUndaubedCell(game.matrix.getUndaubedCellsBySymbol(reelItem.Symbol, reelItem.ReelIndex));
			yield return new WaitForSeconds(delay);
			if (cell != null && reelItem.IsUseable) {
				EventDispatcher.TriggerEvent(new DaubEvent(new Vector2(cell.coordinates.x, cell.coordinates.y)));
			}
		}
	}

	/// A new spin starts a new run of slingos (later ones in the same spin "bounce").
	public void SetElreviaCountForNewSpin() {
		slingoCountThisSpin = 0;
	}

	private List<CellItem> GetCompletedPatternCellItems(int numNewPatterns) {
		List<CellItem> items = new List<CellItem>();
		List<MatrixPattern> completed = game.matrix.getCompletedPatterns();
		for (int i = completed.Count - numNewPatterns; i < completed.Count; i++) {
			foreach (CellCoordinate coordinate in completed[i].patternData.cellCoordinates) {
				CellItem item = cellItems[coordinate.x, coordinate.y];
				if (!items.Contains(item)) {
					items.Add(item);
				}
			}
		}
		return items;
	}

	/// The slingo wow moment (its "bounce" kind after the first slingo of a spin); a cascade board then renews the cells.
	protected virtual void PlaySlingoAnimAndSound(List<CellItem> slingoCellsList, int completedPatternsCount, bool isBounce) {
		foreach (CellItem item in slingoCellsList) {
			item.TileAnimator.SetTrigger("Slingo");
		}

		WildAnimationType first = isBounce ? WildAnimationType.BOUNCE_SINGLE_SLINGO : WildAnimationType.SINGLE_SLINGO;
		WildAnimationType type = LastDaubResult.NumSlingos > 0 ? first + Mathf.Min(LastDaubResult.NumSlingos, 4) - 1 : WildAnimationType.PATTERN_COMPLETE;
		EventDispatcher.TriggerEvent(new WildAnimationEvent(type, Vector3.zero, Vector3.one));

		if (game.matrix.GetMatrixType() == MatrixType.CASCADE) {
			StartCoroutine(CascadeCoroutine(slingoCellsList));
		}
	}

	/// A cascade board swaps the numbers of the slingo's cells for unused ones.
	public IEnumerator CascadeCoroutine(List<CellItem> cells) {
		yield return new WaitForSeconds(1f);
		foreach (CellItem item in cells) {
			Cell cell = item.Cell;
			game.matrix.convertToRandomUnusedCell(ref cell);
			item.TileAnimator.SetTrigger("Cascade");
			item.SetCell(cell);
			yield return new WaitForSeconds(0.1f);
		}
		UpdateMatrix();
		OnCascadeFinished();
	}

	protected virtual void OnCascadeFinished() {
		EventDispatcher.TriggerEvent(new SlingoAnimDoneEvent());
	}

	/// The bonus game (Slingorama) plays on a board of its own: show it, play the intro, then tell the bonus spin state.
	public void StartGameBonusAnim() {
		game = SlingoKingdom.instance.currentGame;
		foreach (CellItem item in cellItems) {
			item.IsBonusDaubed = false;
			item.SetCell(game.matrix.matrixData.cellSet.getCell(item.Cell.coordinates.x, item.Cell.coordinates.y));
		}
		EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.SLINGORAMA, Vector3.zero, Vector3.one,
			() => EventDispatcher.TriggerEvent(new BonusAnimCompleteEvent())));
	}

	/// A bonus die daubs every cell of its column when it shows a joker.
	public bool AttemptAndApplyBonusDaub(Cell cell, SymbolType diceResult) {
		CellItem item = cellItems[cell.coordinates.x, cell.coordinates.y];
		bool isJoker = diceResult == SymbolType.SYM_JOKER || diceResult == SymbolType.SYM_SUPER_JOKER
			|| diceResult == SymbolType.SYM_NEXT_SPIN_JOKER || diceResult == SymbolType.SYM_FRIENDLY_JOKER;
		if (!isJoker || cell.IsVoid || item.IsBonusDaubed) {
			return false;
		}

		DaubResult result = game.daubCell(cell, new SymbolData(diceResult, 0), null);
		game.AddDaubResultScore(result);
		LastDaubResult = result;
		item.IsBonusDaubed = true;
		item.TileAnimator.SetTrigger("BonusDaub");
		item.UpdateView(false);
		return true;
	}

	#endregion

	#region Devilkins

	/// Plays the flips of the cells the devilkins changed; each flip ends with CellFlipCompleteEvent.
	public void SetDevilkinChanges(Dictionary<string, Cell> pestChanges) {
		foreach (KeyValuePair<string, Cell> change in pestChanges) {
			Cell cell = change.Value;
			CellItem target = cellItems[cell.coordinates.x, cell.coordinates.y];
			CellCoordinate? pestCoordinate = null;
			foreach (KeyValuePair<CellCoordinate, DevilkinPest> pest in game.matrix.matrixData.PestCells) {
				if (pest.Value.GetId() == change.Key) {
					pestCoordinate = pest.Key;
				}
			}

			// a flip the devilkin has no animation for changes the cell at once
			CellItem devilkin = pestCoordinate == null ? null : cellItems[pestCoordinate.Value.x, pestCoordinate.Value.y];
			int dx = devilkin == null ? 0 : cell.coordinates.x - pestCoordinate.Value.x;
			int dy = devilkin == null ? 0 : cell.coordinates.y - pestCoordinate.Value.y;
			int flip = ((dx + 1) * 3) + (dy + 1);
			if (devilkin != null && flip >= 0 && flip < devilkin.flipAnimations.Count) {
				devilkin.ShowCellFlipAnimation(dx, dy, target, cell);
			} else {
				target.SetCell(cell);
				EventDispatcher.TriggerEvent(new CellFlipCompleteEvent());
			}
		}
	}

	/// The devilkin douser powerup: a minigame over the board to shoot the devilkins.
	public IEnumerator StartDevilkinDouserGame(DevilkinDouser powerup) {
		devilkinDouserGame = (GameObject)Instantiate(Resources.Load(DevilkinDouserMinigame.PrefabPath));
		devilkinDouserGame.transform.parent = UIManager.instance.wildAnimationPanel.transform;
		devilkinDouserGame.transform.localScale = Vector3.one;
		devilkinDouserGame.transform.localPosition = Vector3.zero;
		yield return null;

		devilkinDouserGame.GetComponent<DevilkinDouserMinigame>().StartGame(game.matrix, powerup);
	}

	public void StopDevilkinDouserGame() {
		Destroy(devilkinDouserGame);
		devilkinDouserGame = null;
		UpdateMatrix();
	}

	#endregion

	private ReelSetController ReelSet {
		get { return IsEnemyMatrix ? PVEManager.Instance.reelSetController : UIManager.instance.reelSetController; }
	}
}
