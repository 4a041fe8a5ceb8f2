/*
 * Waits for the wifi asset download dialog to finish, then unsubscribes. If the controller's state
 * is OFFLINE, it puts it back to DEFAULT.
 */
using UnityEngine;

public class WifiAssetDownloadHelper : AbstractDialogHelper {
    
    /// <summary>
    /// Cached by AddEventListeners, so that removal and the finish handler act on the same
    /// controller.
    /// </summary>
    private WifiAssetDownloadController popup;

    public WifiAssetDownloadHelper()
        : base()
    {
        
    }

    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            popup = dialog.GetComponent<WifiAssetDownloadController>();
            if (popup != null)
            {
                popup.DialogFinishedEvent += OnDialogueDispatched;
            }
        }
    }

    protected override void RemoveEventListeners()
    {
        if (dialog != null && popup != null)
        {
            popup.DialogFinishedEvent -= OnDialogueDispatched;
        }
    }

    private void OnDialogueDispatched()
    {
        RemoveEventListeners();
        if (popup != null && popup.WifiState == WifiAssetDownloadController.ConnectionState.OFFLINE)
        {
            popup.WifiState = WifiAssetDownloadController.ConnectionState.DEFAULT;
        }
    }
}
