/*
 * Console command "addpoints". It parses its first argument as an int and adds it to the running
 * game's score through gameData.AddScore.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to add points
/// </summary>
public class AddPointsCheat : BaseCheat {
    public AddPointsCheat() {
        commandName = "addpoints";
        description = "Add [num] points. e.g. /addpoints 1000";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args == null) {
            return;
        }

        // The score is only touched in classic mode, where SlingoKingdom has a current game. In
        // any other scene the command does nothing.
        if (IsTargetScene()) {
            int points = 0;

            if (int.TryParse(args[0], out points)) {
                SlingoKingdom.instance.currentGame.gameData.AddScore(points, false, false);
            }
        }
    }
}
