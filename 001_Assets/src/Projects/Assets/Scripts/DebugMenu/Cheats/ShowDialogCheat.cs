/*
 * Console command "showdialog". It pushes a popup by the id given as the first argument, or a null
 * id when there are no arguments.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command to show a dialog
/// </summary>
public class ShowDialogCheat : BaseCheat {
    public ShowDialogCheat() {
        commandName = "showdialog";
        description = "Displays a dialog";
        targetScene = SceneMode.MapMode;
    }

    public override void OnCommand(List<string> args = null) {
        string id = args != null && args.Count > 0 ? args[0] : null;
        // The second argument is always true.
        PopupManager.Instance.RequestPush(id,true);
    }
}
