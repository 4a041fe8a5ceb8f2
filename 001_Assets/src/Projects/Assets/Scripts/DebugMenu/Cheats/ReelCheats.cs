/*
 * Debug panel that forces reel symbols. Each of 7 reels gets a hidden grid of symbol buttons.
 * Picking one marks that reel as cheated on ReelSetController and stores the chosen SymbolType.
 * ReelCheatsButton routes clicks back here with its column number.
 */
using UnityEngine;
using com.pellano.slingo.game;

	public class ReelCheats : MonoBehaviour {

		public UIButton[] 	DropdownButton;    		// When pressed, displays the items list
		public GameObject 	DropdownItem;  			// The prefab with a UIButton and UILabel which represents 1 item in the list
		public UIGrid[] 	Grid;           		// The parent grid for the dropdown items

		/// <summary>
		/// Label of the reel button whose dropdown was last opened. It is updated with the chosen
		/// symbol.
		/// </summary>
		private UILabel 	activeLabel;

		private void Start() {
			// Reels run 0 to 6 and symbols use the SymbolType values 1 to 15, so value 0 is never
			// offered.
			for (int j = 0; j < 7; j++) {
				for (int i = 1; i < 16; ++i) {
					GameObject item = NGUITools.AddChild (Grid[j].gameObject, DropdownItem);
					ReelCheatsButton button = item.GetComponent<ReelCheatsButton> ();
					button.ColumnNumber = j;
					button.ParentReelCheats = this;
					UILabel label = item.GetComponentInChildren<UILabel> ();
					label.text = ((SymbolType)i).ToString ();

					item.SetActive (true);
				}

				// The grid is repositioned while its children are active, and hidden afterwards.
				Grid [j].Reposition ();
				Grid [j].gameObject.SetActive (false);
			}

			DropdownItem.SetActive(false);
		}

		/// <summary>
		/// Opens or closes the chosen reel's grid and closes every other one.
		/// </summary>
		public void OnDropdownClick(int reelNum, UILabel labelClicked)
		{
			for( int i = 0 ; i < Grid.Length ; i++ )
			{
				if( i == reelNum )
				{
					Grid[reelNum].gameObject.SetActive( !Grid[reelNum].gameObject.activeSelf );
				}
				else
				{
					Grid[i].gameObject.SetActive( false );
				}
			}

			activeLabel = labelClicked;
		}

		public void OnGridItemClick( int reelNum, SymbolType symbol ) {

			// Reel numbers outside 0 to 6 are ignored.
			if( reelNum >= 0 && reelNum < 7 )
			{
				ReelSetController controller = UIManager.instance.reelSetController;
				controller.reelCheatsActive[reelNum] = true;
				controller.reelCheatSettings [reelNum] = symbol;

				if( activeLabel != null )
				{
					activeLabel.text = symbol.ToString();
				}

				// Toggling the open grid closes it, and passing null clears activeLabel.
				OnDropdownClick( reelNum, null );
			}
		}

}
