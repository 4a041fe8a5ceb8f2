/*
 * Serializable pair of a theme id and its UIAtlas, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class BackgroundData {
	public string themeId;
	public UIAtlas refAtlas;
}
