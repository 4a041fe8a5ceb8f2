/*
 * Dropdown that lets a tester pick a cell reward type and run the "cellreward" console cheat with
 * it. Awake fills a label-to-type table, clones the dropdown item template once per entry, and
 * hides both the template and the list. Clicking the button toggles the list. Picking an entry
 * runs the cheat, shows the chosen label on the button and toggles the list shut.
 */
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.events;
using UnityEngine;

public class CellCheatPanel : MonoBehaviour
{
	public UILabel label;
	public UIButton DropdownButton;
	public UIPanel DropdownBackground;
	public GameObject DropdownItem;
	public UIGrid Grid;

	List<UIButton> buttonList = new List<UIButton>();
	Dictionary<string, CellItemType> rewardData;

	void Awake()
	{
		// Must run before the loop below, which builds items from rewardData.
		CreateRewardData();
		
		EventDelegate.Add(DropdownButton.onClick, OnDropdownClick);

		foreach (var keyValuePair in rewardData)
		{
			GameObject dropdownItem = NGUITools.AddChild(Grid.gameObject, DropdownItem);
			UIButton gridItem = dropdownItem.GetComponent<UIButton>();
			UILabel labelText = gridItem.gameObject.GetComponentInChildren<UILabel>();
			labelText.text = keyValuePair.Key;

			buttonList.Add(gridItem);
			
			EventDelegate.Add(gridItem.onClick, OnGridItemClick);
			
			dropdownItem.SetActive(true);
		}

		DropdownBackground.gameObject.SetActive(false);
		DropdownItem.SetActive(false);
	}

	void OnDestroy()
	{
		EventDelegate.Remove(DropdownButton.onClick, OnDropdownClick);
		
		for (int i = 0, count = buttonList.Count; i < count; i++)
		{
			UIButton btn = buttonList[i];

			if (btn != null)
			{
				EventDelegate.Remove(btn.onClick, OnGridItemClick);
			}
		}
		
		buttonList.Clear();
	}

	void CreateRewardData()
	{
		rewardData = new Dictionary<string, CellItemType>
		{
			{"None", CellItemType.REW_NONE},
			{"Coins", CellItemType.REW_COINS},
			{"Free Spin", CellItemType.REW_FREE_SPINS}
		};
	}
	
	void OnDropdownClick()
	{
		DropdownBackground.gameObject.SetActive(!DropdownBackground.gameObject.activeSelf);
	}
	
	void OnGridItemClick()
	{
		// The clicked item is found through UIButton.current, and its label text is the dictionary
		// key, so labels must match rewardData exactly; picking "Free Spin" sends REW_FREE_SPINS
		// as text.
		string param = UIButton.current.gameObject.GetComponentInChildren<UILabel>().text;
		List<string> cheatLogParams = new List<string>();
		cheatLogParams.Add("cellreward");
		cheatLogParams.Add(rewardData[param].ToString());
		CheatConsole.Run(cheatLogParams);
		
		DropdownButton.GetComponentInChildren<UILabel>().text = param;
		OnDropdownClick();	
	}
}
