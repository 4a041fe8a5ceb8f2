/*
 * Console command "addhearts", limited to classic mode. It parses its first argument as an int and
 * passes that number to SetPlayerCurrency for HEARTS.
 */
using System.Collections.Generic;

/// <summary>
/// Command to add hearts
/// </summary>
public class AddHeartsCheat : BaseCheat {
    public AddHeartsCheat() {
        commandName = "addhearts";
        description = "Add [num] hearts. e.g. /addhearts 1";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args == null) {
            return;
        }

        int hearts = 0;

        // If the argument is not numeric, TryParse fails and no request is sent. Null args have
        // already returned above.
        if (int.TryParse(args[0], out hearts)) {
        NetworkWrapper.Instance.SetPlayerCurrency(CurrencyType.HEARTS, hearts);
        }
    }
}
