/*
 * Quit confirmation popup whose caption depends on a QuitConfirmType. The keep-playing button
 * raises KeepPlayingClickedEvent and dismisses. The quit button either ends the application for
 * GAME, or raises QuitClickedEvent and dismisses. Both button handlers are added and removed
 * through the base popup's listener hooks.
 */
using UnityEngine;

public class ConfirmQuitController : BasePopup
{
    public UILabel title;
    public UILabel message;
    public UIButton keepPlayingButton;
    public UILabel keepPlayingButtonText;
    public UIButton quitButton;
    public UILabel quitButtonText;
    public delegate void QuitClickedDelegate(GameObject go);
    public event QuitClickedDelegate QuitClickedEvent;
    public delegate void KeepPlayingClickedDelegate(GameObject go);
    public event KeepPlayingClickedDelegate KeepPlayingClickedEvent;
    /// <summary>
    /// Awake sets this to LEVEL, so a dialog never configured with a type shows the standard level
    /// caption.
    /// </summary>
    private QuitConfirmType confirmType;

    void Awake() 
    {
        PopupType = DialogType.CONFIRM_QUIT;
        confirmType = QuitConfirmType.LEVEL;
    }
    
    /// <summary>
    /// Stores the type before calling the base Configure, so LocalizeText reads the new type
    /// whenever it next runs.
    /// </summary>
    public void Configure(QuitConfirmType type) 
    {
        confirmType = type;
        Configure();
    }
    
    protected override void LocalizeText() 
    {
		string caption = string.Empty;
        // GAME has no case here, so its message is left empty.
        switch (confirmType)
        {

            case QuitConfirmType.LEVEL:
                caption = Localization.Localize("confirm_quit_dialog_caption");
                break;
            
			case QuitConfirmType.LEVEL_NO_HEARTS_LOSS:
                caption = Localization.Localize("confirm_quit_dialog_caption_no_heart_loss");
                break;
        }
        
        message.text = caption;
		
		title.text = Localization.Localize("confirm_quit_dialog_title");
		keepPlayingButtonText.text = Localization.Localize("confirm_quit_dialog_keep_playing_button");
		quitButtonText.text = Localization.Localize("confirm_quit_dialog_quit_button");
    }

    protected override void AddEventListeners() 
    {
        EventDelegate.Add(quitButton.onClick, OnQuitButtonClick);
        EventDelegate.Add(keepPlayingButton.onClick, OnKeepPlayingButtonClick);
    }
    
    protected override void RemoveEventListeners() 
    {
        EventDelegate.Remove(quitButton.onClick, OnQuitButtonClick);
        EventDelegate.Remove(keepPlayingButton.onClick, OnKeepPlayingButtonClick);
    }
    
    private void OnKeepPlayingButtonClick() 
    {
        if(KeepPlayingClickedEvent != null) 
        {
            KeepPlayingClickedEvent(gameObject);
        }

        StartCoroutine(Dismiss());
    }

    private void OnQuitButtonClick() 
    {
        // For GAME the application quits at once: no event is raised and Dismiss is never started.
        if (confirmType == QuitConfirmType.GAME)
        {
            Application.Quit();
            return;
        } 
        else 
        {
            // Subscribers are optional; with none, the dialog just dismisses.
            if(QuitClickedEvent != null) 
            {
                QuitClickedEvent(gameObject);
            }
        }
        
        StartCoroutine(Dismiss());
    }
}
