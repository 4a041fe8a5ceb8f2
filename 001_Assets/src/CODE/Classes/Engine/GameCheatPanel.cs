/*
 * In-game cheat panel: it draws a grid showing each cell's first reward and offers buttons that
 * run console cheats for wins, losses, mini-games and points. The win, lose, mini-game and Home
 * actions then fire a TOGGLE_MENU cheat event to toggle the debug menu. The point changes don't,
 * and the spinner button fires only its own cheat event.
 */
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;

public class GameCheatPanel : MonoBehaviour
{
	public UIInput pointsInput;

	public UIGrid RewardsGrid;
	public GameObject RewardsGridItemPrefab;

	void Start()
	{
		// The whole chain down to the cell set is checked, so no grid is built when no game is
		// running.
		if ( !ObjectUtils.IsNull ( SlingoKingdom.instance ) && SlingoKingdom.instance.currentGame != null &&
		     SlingoKingdom.instance.currentGame.gameData != null &&
		     SlingoKingdom.instance.currentGame.gameData.matrix != null && SlingoKingdom.instance.currentGame.gameData.matrix.cellSet != null ) {
			ConfigureGrid( SlingoKingdom.instance.currentGame.gameData.matrix.cellSet.getCells() );
		}
	}

	void ConfigureGrid(Cell[,] cells)
	{
		int count = cells.Length;
		// The line width is the floored square root of the cell count: a 5x5 board of 25 cells
		// gives 5 per line, while 15 cells give 3.
		RewardsGrid.maxPerLine = (int) Mathf.Sqrt( count );

		// foreach over the 2D array visits the last index fastest, and items are added to the grid
		// in that order.
		foreach ( Cell cell in cells ) {
			GameObject gridItemGO = Instantiate(RewardsGridItemPrefab);
			gridItemGO.name = string.Format( "GridItem_{0}-{1}", cell.coordinates.x, cell.coordinates.y );
			UILabel gridItemLabel = gridItemGO.GetComponent<UILabel>();

			List<com.pellano.slingo.data.cellItems.CellItem> cellRewards = cell.getRewards();
			string cellRewardText = string.Empty;

			if ( cellRewards != null && cellRewards.Count > 0 ) {
				// Only the first reward is shown: "?" for mystery, "¢" for coins, "S" for free
				// spins; any other type, or no reward, leaves the label blank.
				switch ( cellRewards[0].ItemType ) {
				case CellItemType.MYSTERY:
					cellRewardText = "?";
					break;
					
				case CellItemType.REW_COINS:
					cellRewardText = "¢";
					break;
					
				case CellItemType.REW_FREE_SPINS:
					cellRewardText = "S";
					break;
				}
			}
			gridItemLabel.text = cellRewardText;

			RewardsGrid.AddChild(gridItemGO.transform);
			// Scale is reset after parenting, so the item shows at unit size under the grid.
			gridItemGO.transform.localScale = Vector3.one;
		}

		RewardsGrid.Reposition();
	}
	
	public void WinBy1Star()
	{
		CheatConsole.Run(new List<string> { "wingame1stars" });
		CloseCheatMenu();
	}
	
	public void WinBy2Stars()
	{
		CheatConsole.Run(new List<string> { "wingame2stars" });
		CloseCheatMenu();
	}
	
	public void WinBy3Stars()
	{
		CheatConsole.Run(new List<string> { "wingame3stars" });
		CloseCheatMenu();	
	}
	
	public void PlaySlingoramaTime()
	{
		CheatConsole.Run(new List<string> { "slingoramatime" });
		CloseCheatMenu();	
	}
	
	public void PlayDevilMiniGame()
	{
		CheatConsole.Run(new List<string> { "devilminigame" });
		CloseCheatMenu();	
	}
	
	public void PlayJokerMiniGame()
	{
		CheatConsole.Run(new List<string> { "jokerminigame" });
		CloseCheatMenu();	
	}
	
	public void Lose()
	{
		CheatConsole.Run(new List<string> { "losegame" });
		CloseCheatMenu();	
	}
	
	public void Home()
	{
		LoadingManager.SwitchToScene(SceneMode.MapMode);
		CloseCheatMenu();	
	}
	
	public void AddPoints()
	{
		List<string> cheatLogParams = new List<string>();
		cheatLogParams.Add("addpoints");
		cheatLogParams.Add(pointsInput.value);
		CheatConsole.Run(cheatLogParams);
		
	}
	
	public void SubtractPoints()
	{
		List<string> cheatLogParams = new List<string>();
		cheatLogParams.Add( "addpoints" );
		// Subtraction reuses addpoints with a minus sign: input "100" sends "-100".
		cheatLogParams.Add( "-" + pointsInput.value);
		CheatConsole.Run(cheatLogParams);
	}
	
	void CloseCheatMenu()
	{
		EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
	}
	
	public void UseSpinner()
	{
		EventDispatcher.TriggerEvent(new CheatEvent(new UseSpinnerCheatParams())); 
	}
}
