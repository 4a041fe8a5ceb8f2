/*
 * Sizes and places an NGUI grid for a square layout of numCols by numCols, using the GridSetting
 * matched to that size for cell spacing, scale and offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReelsetGrid : MonoBehaviour {
	
	public List<GridSetting> gridSettings;
	
	private UIGrid _grid;
	
	public void Initialize(int numCols) {
		
		this._grid = this.GetComponent<UIGrid>();
		
		if (this._grid != null) {
			
			this._grid.maxPerLine = numCols;
			
			GridSetting setting = GridSetting.FindSettingBySize (gridSettings, new Vector2(numCols, numCols));
			
			this._grid.cellWidth = setting.cellWidth;
			this._grid.cellHeight = setting.cellHeight;
			// Reposition runs after the new cell sizes are set, so the children are laid out with
			// the new spacing.
			this._grid.Reposition();
			
			this._grid.transform.localScale = new Vector3(setting.gridScale, setting.gridScale, setting.gridScale);
			this._grid.transform.localPosition = setting.gridOffset;
		}
	}
}
