using UnityEngine;

/// <summary>The asset bundles list (Resources/AssetBundlesConfig); bundles are art, none is shipped.</summary>
public class ElreviaAdventureAssetBundles : ScriptableObject
{
}
