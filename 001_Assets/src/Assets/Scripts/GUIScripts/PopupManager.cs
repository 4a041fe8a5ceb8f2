using System;

using UnityEngine;

using com.pellano.elrevia.game;
using com.pellano.elrevia.network;

[System.Serializable]
public class DialogEntry {
	public DialogType dialogType;
	public string resourceName;
}
