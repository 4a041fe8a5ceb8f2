using System;
using UnityEngine;

/// <summary>A message box with one button; OnComplete runs when the player closes it. Shown as the game's custom message popup.</summary>
public class MobileNativeMessage
{
    public event Action OnComplete;

    public MobileNativeMessage(string title, string message) {
        GameObject go = PopupManager.Instance.RequestPushDialog(DialogType.CUSTOM_MESSAGE);
        CustomMessagePopup popup = go.GetComponent<CustomMessagePopup>();
        popup.SetTitle(title);
        popup.SetCaption(message);
        popup.DialogFinishedEvent += () => {   // whichever way it closes: its button, its X or Escape
            if (OnComplete != null) {
                OnComplete();
            }
        };
    }
}
