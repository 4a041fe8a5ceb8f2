/*
 * Console command "addcoins", limited to classic mode. It parses its first argument as an int and
 * passes that number to SetPlayerCurrency for COINS.
 */
using System.Collections.Generic;

/// <summary>
/// Command to add coins
/// </summary>
public class AddCoinsCheat : BaseCheat {
    public AddCoinsCheat() {
        commandName = "addcoins";
        description = "Add [num] coins. e.g. /addcoins 100";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) {
        if (args == null) {
            return;
        }

        int coins = 0;

        // If the argument is not numeric, TryParse fails and no request is sent. Null args have
        // already returned above.
        if (int.TryParse(args[0], out coins)) {
        NetworkWrapper.Instance.SetPlayerCurrency(CurrencyType.COINS, coins);
        }
    }
}
