/*
 * Console command "addkeys", limited to classic mode. It parses its first argument as an int and
 * passes that number to SetPlayerCurrency under CurrencyType.PREMIUM_GOLD.
 */
using System.Collections.Generic;

/// <summary>
/// Command to add keys
/// </summary>
public class AddKeysCheat : BaseCheat {
    public AddKeysCheat() {
        commandName = "addkeys";
        description = "Add [num] keys. e.g. /addkeys 10";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args == null) {
            return;
        }

        int keys = 0;

        // If the argument is not numeric, TryParse fails and no request is sent. Null args have
        // already returned above.
        if (int.TryParse(args[0], out keys)) {
        NetworkWrapper.Instance.SetPlayerCurrency(CurrencyType.PREMIUM_GOLD, keys);
        }
    }
}
