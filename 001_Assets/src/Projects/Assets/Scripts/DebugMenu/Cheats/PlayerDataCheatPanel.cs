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
        List<string> listsring = new List<string>();

        listsring.Add("addcoins");
        listsring.Add(coinInput.value);
        listsring.Clear();
        listsring.Add("addkeys");
        listsring.Add(keyInput.value);
        listsring.Clear();
        listsring.Add("addhearts");
        listsring.Add(heartInput.value);
        listsring.Clear();
        listsring.Add("addringos");
        listsring.Add(RingoInput.value);

    }

    public void DeletePlayer() 
    {
    }

    public void ClearGiftHistory() 
    {
    }
}
