/*
 * Debug panel for unlocking levels. Its two buttons feed "unlocklevel" commands to CheatConsole:
 * one for a typed level and ringo count, one for the top level. After either command it dispatches
 * a cheat event to toggle the menu. Button listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.slingo.events;

public class LevelUnlock : MonoBehaviour {
    public UILabel  RingosLabel;
    public UILabel  LevelLabel;
    public UIButton UnlockButton;
    public UIButton UnlockAllButton;

    /// <summary>
    /// Shown in LevelLabel in place of the typed text when the level input is rejected.
    /// </summary>
    private string[] ErrorMessages = new string[] {
        "Stop that",
        "Nuh-uh",
        "Nice try, Morgan",
        "Erroneous!",
        "Objection!",
        "Don't do that",
        "Cut it out",
        "Try Swagrr SDK",
        "Behave yourself",
        "Cheat not sucessed",
        "Ints only!"
    };

    private void Awake() {
        EventDelegate.Add(UnlockButton.onClick, OnUnlockClick);
        EventDelegate.Add(UnlockAllButton.onClick, OnUnlockAllClick);
    }

    private void OnDestroy() {
        EventDelegate.Remove(UnlockButton.onClick, OnUnlockClick);
        EventDelegate.Remove(UnlockAllButton.onClick, OnUnlockAllClick);
    }

    public void OnUnlockAllClick() {
        // With no arguments, UnlockLevelCheat picks the highest level from the map config.
        CheatConsole.Run(new List<string> { "unlocklevel" });
        EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
    }

    public void OnUnlockClick() {
        int maxLevel = DataManager.Instance.GetSlingoConfig().MapData[DataManager.Instance.GetSlingoConfig().MapData.Count].maxLevel;
        int level;

        // The level must be an int from 1 to maxLevel. For example, "12" with maxLevel 50 runs
        // "unlocklevel L12 <ringos>".
        if (int.TryParse(LevelLabel.text, out level) && level > 0 && level <= maxLevel) {
            List<string> args = new List<string>();
            args.Add("unlocklevel");
            args.Add("L" + level);
            // The ringo text is passed on unparsed. UnlockLevelCheat falls back to 3 if it is not
            // an int.
            args.Add(RingosLabel.text);
            CheatConsole.Run(args);
            EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
        } else {
            // Random.Range with int bounds excludes the upper bound, so any message can be picked.
            LevelLabel.text = ErrorMessages[Random.Range(0, ErrorMessages.Length)];
        }
    }
}
