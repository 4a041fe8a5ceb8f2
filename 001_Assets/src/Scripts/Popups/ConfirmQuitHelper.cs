/*
 * Dialog helper for the quit-confirm popup. A quit click marks the current game as quit by the
 * player and triggers a change to "ResultState". Its constructor leaves priority at the base
 * default of 1.
 */
using UnityEngine;

public class ConfirmQuitHelper : AbstractDialogHelper {
    
    public ConfirmQuitHelper()
    { 
    }
    
    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<ConfirmQuitController>();
            if (popup != null)
            {
                popup.QuitClickedEvent += OnQuitClicked;
            }
        }
    }
    
    protected override void RemoveEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<ConfirmQuitController>();
            if (popup != null)
            {
                popup.QuitClickedEvent -= OnQuitClicked;
            }
        }
    }
    
    private void OnQuitClicked(GameObject go)
    {
        SlingoKingdom.instance.currentGame.PlayerQuit = true;
        com.pellano.slingo.events.EventDispatcher.TriggerEvent(new com.pellano.slingo.events.ChangeGameStateEvent("ResultState"));
    }
}
