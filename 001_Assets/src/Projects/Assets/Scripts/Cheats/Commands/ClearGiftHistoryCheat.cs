/*
 * Console command "cleargifthistory". It sends a DevCheats request flagged clearGiftHistory = 1
 * and reloads player data once the server reports success.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to clear players "Claim Gift History".
/// </summary>
public class ClearGiftHistoryCheat : BaseCheat {
    public ClearGiftHistoryCheat() {
        commandName = "cleargifthistory";
        description = "Clear player's Gift history.";
    }

    public override void OnCommand(List<string> args = null) {
        Dictionary<string, object> context = new Dictionary<string, object>();
        context.Add("clearGiftHistory", 1);

        // When offline, no request is sent and the command has no effect at all.
        if (NetworkWrapper.Instance.IsOnline) 
        {
            NetworkWrapper.Instance.DevCheats(context, OnServerCallback);
        }
        
    }
    
    /// <summary>
    /// Server callback
    /// </summary>
    public void OnServerCallback(bool isSuccessed) 
    {
        // Player data is refetched only on success, so a failed request leaves the local copy
        // unchanged.
        if (isSuccessed) 
        {
            // reload player data
            NetworkWrapper.Instance.FetchPlayerData();
        }
        
    }
}
