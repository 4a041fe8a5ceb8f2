using UnityEngine;

/// <summary>
/// Pairs a bundle with the URL and version it was requested under. The constructor leaves
/// assetBundle null.
/// </summary>
public class AssetBundleRef
{
  public AssetBundle assetBundle;                   // Our reference to the AssetBundle object.
  public int version;                               // Our reference to the AssetBundle version.
  public string url;                                // Our reference to the AssetBundle url version.
  
  public AssetBundleRef( string strUrlIn, int intVersionIn ) {
    url = strUrlIn;
    version = intVersionIn;
  }
};
