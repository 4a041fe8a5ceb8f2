/*
 * Debug panel with several dropdowns, one per equipped powerup slot, each listing every
 * PowerupType name. Picking an item copies its name onto that dropdown's button. All button labels
 * are then turned into one "powerup" command, and the labels are refreshed from the player's
 * equipped list. DropdownButtons, DropdownBackgrounds, DropdownItems and Grids are parallel arrays
 * indexed by slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.player;

public class PowerupCheats : MonoBehaviour {
    public UILabel      label;
    public UIButton[]   DropdownButtons;      // When pressed, displays the items list
    public UIPanel[]    DropdownBackgrounds;  // The gray background behind the items list
    public GameObject[] DropdownItems;        // The prefab which represents 1 item in the list
    public UIGrid[]     Grids;                // The parent grid for the dropdown items

    /// <summary>
    /// Maps each PowerupType name to its value. It is filled once in Awake and used to turn button
    /// labels back into types.
    /// </summary>
    private Dictionary<string, PowerupType> dialogData;

    private void Awake() {
        CreateDialogData();

        int count = DropdownButtons.Length;
        for (int i = 0; i < count; i++) {
            EventDelegate.Add(DropdownButtons[i].onClick, OnDropdownClick);

            // Each slot's grid gets one cloned item per enum name. The clones are shown, while the
            // template and background are hidden after the loop.
            foreach (KeyValuePair<string, PowerupType> entry in dialogData) {
                GameObject item = NGUITools.AddChild(Grids[i].gameObject, DropdownItems[i]);
                UIButton button = item.GetComponent<UIButton>();
                UILabel itemLabel = button.gameObject.GetComponentInChildren<UILabel>();
                itemLabel.text = entry.Key;

                EventDelegate.Add(button.onClick, OnGridItemClick);

                item.SetActive(true);
            }

            DropdownBackgrounds[i].gameObject.SetActive(false);
            DropdownItems[i].SetActive(false);
        }
    }

    private void OnDestroy() {
        int count = DropdownButtons.Length;
        for (int i = 0; i < count; i++) {
            EventDelegate.Remove(DropdownButtons[i].onClick, OnDropdownClick);

            // Only buttons under the grids are unsubscribed, matching the items added in Awake.
            if (Grids != null && i < Grids.Length) {
                foreach (UIButton button in Grids[i].GetComponentsInChildren<UIButton>()) {
                    EventDelegate.Remove(button.onClick, OnGridItemClick);
                }
            }
        }
    }

    private void CreateDialogData() {
        dialogData = new Dictionary<string, PowerupType>();
        string[] names = Enum.GetNames(typeof(PowerupType));
        for (int i = 0; i < names.Length; i++) {
            // The i-th name is paired with the value i. This gives the right value only when
            // PowerupType runs 0, 1, 2… in declaration order.
            dialogData.Add(names[i], (PowerupType)i);
        }
    }

    private void OnDropdownClick() {
        int count = DropdownButtons.Length;
        for (int i = 0; i < count; i++) {
            // When a grid item is the current button, no dropdown button matches, so every
            // background is closed. OnGridItemClick relies on this.
            if (DropdownButtons[i] == UIButton.current) {
                DropdownBackgrounds[i].gameObject.SetActive(!DropdownBackgrounds[i].gameObject.activeSelf);
            } else {
                DropdownBackgrounds[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnGridItemClick() {
        DataManager dataManager = DataManager.Instance;
        Player player = dataManager.GetCurrentPlayer();
        Dictionary<PowerupType, PowerupData> powerups = dataManager.GetSlingoConfig().Powerups;
        int count = DropdownButtons.Length;
        string[] typeIds = new string[count];

        for (int i = 0; i < count; i++) {
            UIButton button = DropdownButtons[i];
            // Only the slot whose grid holds the clicked item takes its label. The other slots
            // keep what they showed.
            if (Grids[i].transform == UIButton.current.transform.parent) {
                button.GetComponentInChildren<UILabel>().text = UIButton.current.GetComponentInChildren<UILabel>().text;
            }

            string itemName = button.gameObject.GetComponentInChildren<UILabel>().text;
            // A label that is not a known name, or whose type is not in the config Powerups,
            // leaves typeIds[i] null. PowerupCheat then converts that entry to 0.
            if (dialogData.ContainsKey(itemName)) {
                PowerupType type = dialogData[itemName];
                if (powerups.ContainsKey(type)) {
                    typeIds[i] = ((int)powerups[type].Type).ToString();
                }
            }
        }

        // Arguments follow slot order. For example, three slots give "powerup", id0, id1, id2.
        List<string> args = new List<string>();
        args.Add("powerup");
        for (int i = 0; i < count; i++) {
            args.Add(typeIds[i]);
        }
        CheatConsole.Run(args);

        OnDropdownClick();
        UpdatePowerupButtons();
    }

    /// <summary>
    /// Writes each equipped type's config key name onto the button at the same index. Types with no
    /// matching config entry show PUP_NONE.
    /// </summary>
    private void UpdatePowerupButtons() {
        DataManager dataManager = DataManager.Instance;
        Player player = dataManager.GetCurrentPlayer();
        List<PowerupType> equipped = player.GetPowerupsEquipped();
        Dictionary<PowerupType, PowerupData> powerups = dataManager.GetSlingoConfig().Powerups;
        int buttonIndex = 0;

        // This assumes the player has no more equipped entries than there are buttons. Buttons
        // past the equipped count keep their labels.
        for (int i = 0; i < equipped.Count; i++) {
            bool found = false;

            foreach (KeyValuePair<PowerupType, PowerupData> entry in powerups) {
                if (entry.Value.Type == equipped[i]) {
                    DropdownButtons[buttonIndex].GetComponentInChildren<UILabel>().text = entry.Key.ToString();
                    found = true;
                    break;
                }
            }

            if (!found) {
                DropdownButtons[buttonIndex].GetComponentInChildren<UILabel>().text = PowerupType.PUP_NONE.ToString();
            }

            buttonIndex++;
        }
    }
}
