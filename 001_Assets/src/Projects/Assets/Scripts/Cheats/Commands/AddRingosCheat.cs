/*
 * Console command "addringos", limited to classic mode. It parses its first argument as an int and
 * passes that number to SetPlayerCurrency for RINGOS.
 */
using System.Collections.Generic;

/// <summary>
/// Command to add ringos
/// </summary>
public class AddRingosCheat : BaseCheat {
    public AddRingosCheat() {
        commandName = "addringos";
        description = "Add [num] ringos. e.g. /addringos 1";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args == null) {
            return;
        }

        int ringos = 0;

        // If the argument is not numeric, TryParse fails and no request is sent. Null args have
        // already returned above.
        if (int.TryParse(args[0], out ringos)) {
        NetworkWrapper.Instance.SetPlayerCurrency(CurrencyType.RINGOS, ringos);
        }
    }
}
