/*
 * Lays out a dice-minigame board from the game's column and row counts and turns taps on it into
 * cell coordinates. Initialize must run first: it picks the matching GridSetting, configures the
 * UIGrid, sizes the box collider and stores the cell size that the press handler divides by.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatrixGrid : MonoBehaviour {
	public List<GridSetting> gridSettings;
	
	private Vector2 gridSize;
	private Vector2 _gridUnitSize;
	private UIGrid _grid;
	
	public void Initialize(com.pellano.slingo.engine.game.SlingoGame game)
	{
		int numCols = game.matrix.matrixData.numCols;
		int numRows = game.matrix.matrixData.numRows;
		gridSize = new Vector2(numCols, numRows);

		GridSetting setting = GridSetting.FindSettingBySize(gridSettings, gridSize);

		_grid = GetComponent<UIGrid>();
		if (_grid != null) {
			_grid.maxPerLine = numCols;
			_grid.cellWidth = setting.cellWidth;
			_grid.cellHeight = setting.cellHeight;
			_grid.Reposition();
			_grid.transform.localScale = new Vector3(setting.gridScale, setting.gridScale, setting.gridScale);
			_grid.transform.localPosition = setting.gridOffset;
		}

		// The collider is a square GridWidth wide, shifted right and down because cell 0 sits at
		// the origin. With cellWidth 100 and 5 columns, GridWidth is 500 and GridOffset is 200, so
		// the center is (200, -200) and it spans x from -50 to 450.
		BoxCollider col = GetComponent<Collider>() as BoxCollider;
		float UIoffset = setting.cellWidth / 2;
		float GridWidth = setting.cellWidth * (float)numCols;
		float GridOffset = (GridWidth / 2.0f) - UIoffset;
		col.size = new Vector3(GridWidth, GridWidth, 100);
		col.center = new Vector3(GridOffset, -GridOffset, -1.0f);

		_gridUnitSize = new Vector2(setting.cellWidth, setting.cellHeight);

	}

	/// <summary>
	/// Release raises DaubEvent and press raises DaubPressEvent, each carrying the cell under the
	/// last UI camera hit.
	/// </summary>
	private void OnPress(bool isDown) {
		if (!isDown) {
			com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.DaubEvent(GetGridPositionFromCamera()));
		} else {
			com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.DaubPressEvent(GetGridPositionFromCamera()));
		}
	}

	private void OnDrag() {
	}

	Vector2 GetGridPositionFromCamera() {
		Vector3 gridPos = transform.InverseTransformPoint(UICamera.lastHit.point);
		return GetGridPositionFromLocalPosition(gridPos);
	}

	/// <summary>
	/// Absolute values undo the grid growing down into negative y, and rounding picks the nearest
	/// cell center. Local (230, -170) with 100 by 100 cells gives column 2, row 2.
	/// </summary>
	Vector2 GetGridPositionFromLocalPosition(Vector3 localPosition) {
		Vector2 gridPosition = new Vector2(
			Mathf.Round(Mathf.Abs(localPosition.x) / _gridUnitSize.x),
			Mathf.Round(Mathf.Abs(localPosition.y) / _gridUnitSize.y));
		return gridPosition;
	}
}
