/*
 * Console command "claimShareIdCheat". It takes a share id and an optional sender id, logs both,
 * and asks NetworkWrapper to claim the share id.
 */
using UnityEngine;
using System.Collections.Generic;
using DataUtil = DataManager;

/// <summary>
/// Claim an ShareId through network / localstorage.
/// </summary>
public class ClaimShareIdCheat : BaseCheat {
    public ClaimShareIdCheat() {
        commandName = "claimShareIdCheat";
        description = "Awards a shareId reward";
        targetScene = SceneMode.MapMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args != null && args.Count > 0) {
            string shareId = args[0]; 
            // The sender id is optional. For example, "/claimShareIdCheat abc" sends share id
            // "abc" with an empty sender id.
            string senderId = args.Count > 1 ? args[1] : string.Empty;

            Debug.Log("Share Id = " + shareId + ", Sender Id = " + senderId);
            // The third argument is always an empty string, and the last is always true.
            NetworkWrapper.Instance.ClaimShareId(shareId, senderId, string.Empty, true);            
        }
    }
}
