/*
 * Console command "unlocklevel". It asks the server, through DevCheats, to set the player's level
 * and ringo count, then refetches player data on success.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to unlock a level.
/// </summary>
public class UnlockLevelCheat : BaseCheat {
    public UnlockLevelCheat() {
        commandName = "unlocklevel";
        description = "Unlock [levelId] level. e.g. /unlocklevel L24. If levelId not provide, unlock all levels.";
        targetScene = SceneMode.MapMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        string levelId = "L1";
        if (args != null && args.Count > 0) {
            levelId = args[0];
        } else {
            // With no arguments, the level id is "L" followed by the maxLevel of
            // MapData[MapData.Count].
            levelId = "L" + DataManager.Instance.GetSlingoConfig().MapData[DataManager.Instance.GetSlingoConfig().MapData.Count].maxLevel;
        }

        int ringo = 3;
        // TryParse sets ringo to 0 when it fails, so it has to be reset to 3. For example,
        // "/unlocklevel L24 x" gives L24 with 3 ringos.
        if(args != null && args.Count > 1 && !int.TryParse(args[1], out ringo)){
            ringo = 3; //Default ringo in tution
        }

        // Offline, nothing is sent.
        if (NetworkWrapper.Instance.IsOnline) 
        {
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("setLevel", levelId);   
            context.Add("ringos", ringo);   
            
            NetworkWrapper.Instance.DevCheats(context, OnServerCallback);
        }
    }

    /// <summary>
    /// Player data is reloaded only when the server reports success.
    /// </summary>
    public void OnServerCallback(bool isSuccessed) 
    {
        if (isSuccessed) 
        {
            NetworkWrapper.Instance.FetchPlayerData();
        }
    }
}
