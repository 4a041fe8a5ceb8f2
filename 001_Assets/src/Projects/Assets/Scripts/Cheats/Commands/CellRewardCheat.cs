/*
 * Console command "cellreward". It queues a CellItemType on the matrix controller as the reward
 * for the next daub.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Command to award a cell reward on the next daub
/// </summary>
public class CellRewardCheat : BaseCheat 
{
    public CellRewardCheat() 
    {
        commandName = "cellreward";
        description = "Awards the user the specified reward on their next daub";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // The name is matched ignoring case, so "bomb" and "BOMB" both work. With no argument the
        // reward is BOMB, and an unknown name makes Enum.Parse throw.
        CellItemType testReward = (args != null && args.Count > 0) ? (CellItemType)Enum.Parse(typeof(CellItemType), args[0], true) : CellItemType.BOMB;
        UIManager.instance.matrixController.NextDaubReward = testReward;
    }
}
