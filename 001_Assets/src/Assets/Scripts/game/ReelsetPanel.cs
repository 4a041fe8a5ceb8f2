/*
 * Clips an NGUI panel so it is one cell tall, with the cell height taken from the GridSetting
 * matched to a numCols by numCols layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReelsetPanel : MonoBehaviour {

	public List<GridSetting> gridSettings;
	
	private UIPanel panel;
	
	public void Initialize(int numCols) {
		
		this.panel = this.GetComponent<UIPanel>();
		
		if (this.panel != null) {
			
			GridSetting setting = GridSetting.FindSettingBySize (gridSettings, new Vector2(numCols, numCols));
			
			Vector4 clipRange = this.panel.clipRange;
			// The w component of clipRange is the clip height, so the panel shows one cell height
			// of content.
			clipRange.w = setting.cellHeight;
			
			this.panel.clipRange = clipRange;
			this.panel.SetDirty();
		}
	}
}
