/*
 * Holds a dialog type together with the helper object that PopupManager consults for that dialog.
 */
using UnityEngine;
using System;

[Serializable]
public class DialogProfile {
    public DialogType DialogType;
    public IDialogProfileHelper Helper;

    public DialogProfile(DialogType type, IDialogProfileHelper helper) {
        this.DialogType = type;
        this.Helper = helper;
    }
	
}
