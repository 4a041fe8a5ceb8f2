using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to open the Joker mini game
/// </summary>
public class JokerMinigameCheat : BaseCheat 
{
    public JokerMinigameCheat() 
    {
        commandName = "jokerminigame";
        description = "Open Joker Mini Game.";
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // Ignores args and targetScene. Pushes the minigame prefab at this path as a popup.
        PopupManager.Instance.RequestPush("Prefabs/Minigames/MiniGameJokerBallCup/MiniGameJokerBallCup", true);
    }
}
