/*
 * Console command "powerup". It replaces the current player's equipped powerups with the types
 * given as numeric arguments, kept in argument order.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.player;

/// <summary>
/// Command to equip powerups
/// </summary>
public class PowerupCheat : BaseCheat {
    public PowerupCheat() {
        commandName = "powerup";
        description = "Adds a powerup to the user's inventory";
        targetScene = SceneMode.MapMode;
    }

    public override void OnCommand(List<string> args = null) {
        Player player = DataManager.Instance.GetCurrentPlayer();
        int count = args.Count;
        List<PowerupType> powerups = new List<PowerupType>(count);

        for (int i = 0; i < count; i++) {
            // Each argument is read as the integer value of a PowerupType. For example, args ["2",
            // "0"] equip types 2 and 0, and a null entry converts to 0.
            powerups.Add((PowerupType)Convert.ToInt32(args[i]));
        }

        player.SetPowerupsEquipped(powerups);
    }
}
