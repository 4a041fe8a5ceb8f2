/*
 * Serializable pairing of a dialog type with the name of its resource.
 */
using System;

using UnityEngine;

using com.pellano.slingo.game;
using com.pellano.network;

[System.Serializable]
public class DialogEntry {
	public DialogType dialogType;
	public string resourceName;
}
