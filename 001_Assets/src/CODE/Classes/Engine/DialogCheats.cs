/*
 * Debug dropdown that opens any dialog type on demand, plus a button that runs the share-claim
 * cheat. Awake clones one dropdown item per DialogType. Choosing an item pushes that dialog
 * through PopupManager and configures ERROR and gate dialogs with sample data. It then updates the
 * button label, toggles the list and fires a TOGGLE_MENU cheat, so the debug panel is toggled.
 */
using System.Collections.Generic;
using System;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using UnityEngine;

public class DialogCheats : MonoBehaviour
{
	public UILabel label;
	public UIButton DropdownButton;
	public UIPanel DropdownBackground;
	public GameObject DropdownItem;
	public UIGrid Grid;

	//Others items
	public UIButton ClaimShareButton;
	public UIInput ShareIdInput;
	public UIInput SenderIdInput;

	void Awake()
	{	
		EventDelegate.Add(DropdownButton.onClick, OnDropdownClick);

		int numDialogTypes = Enum.GetValues(typeof(DialogType)).Length;
		// Values 0 to count-1 are cast straight to DialogType, so the enum must be numbered
		// contiguously from zero.
		for (int i = 0; i < numDialogTypes; i++)
		{
			DialogType dialogType = (DialogType) i;
			GameObject dropdownItem = NGUITools.AddChild(Grid.gameObject, DropdownItem);
			UIButton gridItem = dropdownItem.GetComponent<UIButton>();
			UILabel labelText = gridItem.gameObject.GetComponentInChildren<UILabel>();
			labelText.text = dialogType.ToString();
			
			// dialogType is declared inside the loop, so each lambda captures its own value, not
			// the last one.
			EventDelegate.Add(gridItem.onClick, () => OnGridItemClick(dialogType));
			
			dropdownItem.SetActive(true);
		}
		DropdownBackground.gameObject.SetActive(false);
		DropdownItem.SetActive(false);
		
		

	}

	void OnDestroy()
	{
		EventDelegate.Remove(DropdownButton.onClick, OnDropdownClick);
		
		if ( Grid != null ) {
			foreach ( UIButton button in Grid.GetComponentsInChildren<UIButton>() ) {
				button.onClick.Clear();
			}
		}
	}

	void OnDropdownClick()
	{
		DropdownBackground.gameObject.SetActive(!DropdownBackground.gameObject.activeSelf);
	}
	
	void OnGridItemClick(DialogType dialogType)
	{
		// Dialogs take the current level id, so it is filled from the player's saved level when
		// none is set.
		if (DataManager.Instance.CurrentLevelId == null)
		{
			DataManager.Instance.CurrentLevelId = DataManager.Instance.GetCurrentPlayer().CurrentLevelId;
		}
		GameObject poppedDialog = null;
		// FINAL_SPINS is only pushed in classic mode; elsewhere poppedDialog stays null and the
		// configuring switch is skipped.
		if (dialogType == DialogType.FINAL_SPINS && DataManager.Instance.CurrentScene != SceneMode.ClassicMode)
		{
			Debug.Log("Cheat refused: " + dialogType + " opens in " + SceneMode.ClassicMode + " only");
		}
		else
		{
			poppedDialog = PopupManager.Instance.RequestPushDialog(dialogType, DataManager.Instance.CurrentLevelId);
		}
		
		if (poppedDialog != null)
		{
			switch (dialogType)
			{
				case DialogType.ERROR:
					MessagingController c = poppedDialog.GetComponent<MessagingController>();
					c.Configure(ErrorMessagingData.GetErrorDefinition(0, true), ()=>{LoadingManager.SwitchToScene(SceneMode.TitleScreenMode);});
					break;
				case DialogType.GATE:
				case DialogType.GATE_UNLOCK_WITH_RINGO:
					GateDialogData gateDialogData = new GateDialogData();
					// The first map node whose id starts with "G" is used as the gate; Find gives
					// null when none matches.
					gateDialogData.gateId = DataManager.Instance.GetSlingoConfig().MapNodes.Find(node => node.StartsWith("G"));
					gateDialogData.msBeforeAutoUnlock = DataManager.Instance.GetCurrentPlayer().GetMsRemainingBeforeAutoUnlock();
					gateDialogData.ShowRingoUnlock = dialogType == DialogType.GATE_UNLOCK_WITH_RINGO;
					poppedDialog.GetComponent<GateAskFriendsDialogController>().Configure(gateDialogData);
					break;
			}
			
		}
		
		DropdownButton.GetComponentInChildren<UILabel>().text = dialogType.ToString();
			
		OnDropdownClick();
		
		EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
		
	}
	
	//List of buttons:
	public void OnClaimShareIdClick()
	{
		List<string> param = new List<string>();
		param.Add("claimShareIdCheat");
		param.Add(ShareIdInput.label.text);
		param.Add(SenderIdInput.label.text);
		CheatConsole.Run(param);
	}
}
