using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to open the Devil mini game
/// </summary>
public class DevilMinigameCheat : BaseCheat {
    public DevilMinigameCheat() {
        commandName = "devilminigame";
        description = "Open Devil Mini Game.";
    }
    
    public override void OnCommand(List<string> args = null) {
        // Ignores args and targetScene. Pushes the prefab at this path as a popup.
        PopupManager.Instance.RequestPush("Prefabs/Minigames/DevilMinigame", true);
    }
}
