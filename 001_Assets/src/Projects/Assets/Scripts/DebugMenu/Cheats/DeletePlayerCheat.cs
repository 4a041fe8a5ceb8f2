/*
 * Console command "deleteplayer". It removes the current player locally and, when online, on the
 * server too. After a successful server call it refetches player data and returns to the map
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeletePlayerCheat : BaseCheat {
    public DeletePlayerCheat() {
        commandName = "deleteplayer";
        description = "Delete current player.";
    }

    public override void OnCommand(List<string> args = null) {
        Dictionary<string, object> context = new Dictionary<string, object>();
        context.Add("deletePlayer", "delete");

        if (NetworkWrapper.Instance.IsOnline) 
        {
            NetworkWrapper.Instance.DevCheats(context, OnServerCallback);
        }
        // Local data is deleted right after the request is issued, whether or not the player is
        // online.
        DataManager.Instance.DeleteLocalPlayerData();
    }

    public void OnServerCallback(bool isSuccessed) 
    {
        if (isSuccessed) 
        {
            // reload player data
            NetworkWrapper.Instance.FetchPlayerData();
            // The switch to map mode only happens after a successful server reply.
            LoadingManager.SwitchToScene(SceneMode.MapMode);
        }

    }
}
