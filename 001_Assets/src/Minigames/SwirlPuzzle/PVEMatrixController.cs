/*
 * Adapts the shared matrix controller for the enemy board. Instead of playing slingo effects, it
 * hands the completed cells to PVEManager, whose Cascade consumes them and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;

public class PVEMatrixController : MatrixController
{
	#region Core Functions
	public override void ApplyCellReward(CellItem ci)
	{
		Debug.LogWarning("Robin: implement PVEMatrixController.ApplyCellReward()");
	}
	#endregion

	#region Powerups
	public override void UpdatePowerupDaubableCells()
	{
		Debug.LogWarning("Robin: implement PVEMatrixController.UpdatePowerupDaubableCells()");
	}
	
	/// <summary>
	/// Always returns null, so no cell on this board is linked to a powerup.
	/// </summary>
	public override Powerup GetUsedPowerupByCell(Cell cell)
	{
		return null;
	}
	#endregion

	#region Slingo Effects
	protected override void PlaySlingoAnimAndSound (List<CellItem> slingoCellsList, 
	                                                int completedPatternsCount, bool isBounce)
	{
		// Only the cells are stored. The pattern count and the bounce flag are ignored, and a
		// later call before Cascade replaces the earlier list.
		PVEManager.Instance.SlingoCells = slingoCellsList;
	}

	protected override void OnCascadeFinished()
	{
		return;
	}
	#endregion
}
