/*
 * Serializable layout entry for one grid size, plus a lookup returning the first entry whose
 * integer-truncated column and row counts match, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GridSetting {
	public Vector2 gridSize;
	public Vector2 gridOffset;
	public float cellWidth;
	public float cellHeight;
	public float gridScale = 1f;

	public static GridSetting FindSettingBySize(List<GridSetting> gridSettings, Vector2 gridSize) {
		return gridSettings.Find(gs => (int)gs.gridSize.x == (int)gridSize.x &&
								  (int)gs.gridSize.y == (int)gridSize.y);
	}
}
