/*
 * Debug panel whose buttons run player-data console commands. Save pushes the four currency inputs
 * through the add commands, and the other two methods forward delete-player and
 * clear-gift-history.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDataCheatPanel : MonoBehaviour 
{
    public UIInput coinInput;
    public UIInput keyInput;
    public UIInput heartInput;
    public UIInput RingoInput;

    public void Save() 
    {
        // One list is reused for all four commands and cleared between runs, so each Run sees only
        // a command name and its value.
        List<string> listsring = new List<string>();

        listsring.Add("addcoins");
        listsring.Add(coinInput.value);
        CheatConsole.Run(listsring);
        listsring.Clear();
        // The key input goes to "addkeys", which sets CurrencyType.PREMIUM_GOLD.
        listsring.Add("addkeys");
        listsring.Add(keyInput.value);
        CheatConsole.Run(listsring);
        listsring.Clear();
        listsring.Add("addhearts");
        listsring.Add(heartInput.value);
        CheatConsole.Run(listsring);
        listsring.Clear();
        listsring.Add("addringos");
        listsring.Add(RingoInput.value);
        CheatConsole.Run(listsring);

    }

    /// <summary>
    /// Runs "deleteplayer", which wipes local data and, when online, the server copy.
    /// </summary>
    public void DeletePlayer() 
    {
        CheatConsole.Run(new List<string> { "deleteplayer" });
    }

    public void ClearGiftHistory() 
    {
        CheatConsole.Run(new List<string> { "cleargifthistory" });
    }
}
