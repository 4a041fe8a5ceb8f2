/*
 * Holds asset bundle and atlas path settings in one ScriptableObject, and static properties read
 * and write them through a lazily loaded shared instance. That instance comes from a Resources
 * asset named AssetBundleSettings, or is created in memory when none is found. Each setter writes
 * only when the value differs and then calls DirtyEditor. The export root and build target setters
 * also rebuild the export path from those two fields. UseDefaultPaths resets the path fields in
 * one go, and GetAssetBundlesData loads a separate bundle list asset the same way.
 */
using System;
using System.Linq;
using UnityEngine;
using TelmeVan.Development.MCM;

public class AssetBundleSettings : ScriptableObject
{
	[SerializeField]
	string serverRoot;

	[SerializeField]
	string atlasConfigFileName;
	[SerializeField]
	string atlasConfigPath;
	[SerializeField]
	string bundleExportPath;
	[SerializeField]
	string bundleExportRoot;
	[SerializeField]
	string localBundlePath;
	[SerializeField]
	string artResourcesPath;

	[SerializeField]
	ArtSourceType artSource = ArtSourceType.Resources;
	[SerializeField]
	ResolutionType screenResolution = ResolutionType.Retina;
	[SerializeField]
	ElreviaBuildTarget elreviaTarget = ElreviaBuildTarget.iOS;
	[SerializeField]
	bool uncompressedBundle;

	const string atlasSettingsAssetName = "AssetBundleSettings";
	const string atlasSettingsPath = "Resources";
	const string atlasSettingsAssetExtension = ".asset";

	const string defaultServerRoot = "http://cdn.example/adventure-mobile/";
	const string assetBundleConfigFilename = "AssetBundlesConfig";
	const string defaultAtlasConfigFileName = "atlasConfig.xml";
	const string defaultAtlasConfigPath = "Configs/";
	const string defaultBundleExportRoot = "/AssetBundlesForServer/";
	const string defaultLocalBundlePath = "StreamingAssets/AssetBundles";
	const string defaultArtResourcePath = "/Resources/Atlas/";

	static AssetBundleSettings instance;
	/// <summary>
	/// Unity's overloaded null check also treats a destroyed asset as null, so a lost instance is
	/// reloaded on the next access. A created fallback carries only the field initializers
	/// (Resources, Retina, iOS) and is not saved as an asset.
	/// </summary>
	protected static AssetBundleSettings Instance
	{
		get{
			if( instance == null)
			{
			instance = Resources.Load(atlasSettingsAssetName) as AssetBundleSettings;
				if (instance == null) instance = CreateInstance<AssetBundleSettings>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Instantiates all the asset bundles from the ScriptableObject.
	/// </summary>
	public static ElreviaAdventureAssetBundles GetAssetBundlesData()
	{
		// The result is not kept in a static field, so each call repeats the load; with no
		// AssetBundlesConfig in Resources it returns a new empty instance instead of null.
		ElreviaAdventureAssetBundles assetBundles = Resources.Load(assetBundleConfigFilename) as ElreviaAdventureAssetBundles;
		if (assetBundles == null)
		{
			assetBundles = CreateInstance<ElreviaAdventureAssetBundles>();
		}
		return assetBundles;
  }

  public static string ServerRoot
  {
		// The serialized serverRoot is passed to Tweaks together with the key cdnHost, and callers
		// see whatever Tweaks returns, while the setter below still writes only the serialized
		// field.
		get { return Tweaks.Get("cdnHost", Instance.serverRoot); }
    set
    {
			if (Instance.serverRoot != value)
      {
				Instance.serverRoot = value;
        DirtyEditor();
      }
    }
  }
  
  public static string AtlasConfigFileName
  {
    get { return Instance.atlasConfigFileName; }
    set
    {
	  	if (Instance.atlasConfigFileName != value)
      {
        Instance.atlasConfigFileName = value;
        DirtyEditor();        
      }
    }
  }
  
  public static string AtlasConfigPath
  {
    get { return Instance.atlasConfigPath; }
    set
    {
      if (Instance.atlasConfigPath != value)
      {
        Instance.atlasConfigPath = value;
        DirtyEditor();
      }
    }
  }
  
  /// <summary>
  /// A value set here is replaced the next time BundleExportRoot, ElreviaTarget or UseDefaultPaths
  /// calls UpdateBundleExportPath.
  /// </summary>
  public static string BundleExportPath
  {
    get { return Instance.bundleExportPath; }
    set
    {
      if (Instance.bundleExportPath != value)
      {
        Instance.bundleExportPath = value;
        DirtyEditor();        
      }
    }
  }

  public static string BundleExportRoot
  {
    get { return Instance.bundleExportRoot; }
    set
    {
      if (Instance.bundleExportRoot != value)
      {
        Instance.bundleExportRoot = value;
        UpdateBundleExportPath();
        DirtyEditor();
      }
    }
  }
  
  public static string LocalBundlePath
  {
    get { return Instance.localBundlePath; }
    set
    {
      if (Instance.localBundlePath != value)
      {
        Instance.localBundlePath = value;
        DirtyEditor();        
      }
    }
  }
  
  public static string ArtResourcesPath
  {
    get { return Instance.artResourcesPath; }
    set
    {
      if (Instance.artResourcesPath != value)
      {
        Instance.artResourcesPath = value;
        DirtyEditor();        
      }
    }
  }
  
  public static ArtSourceType ArtSource
  {
    get { return Instance.artSource; }
    set
    {
      if (Instance.artSource != value)
      {
        Instance.artSource = value;
        DirtyEditor();  
      }
    }
  }
  
  public static ResolutionType ScreenResolution
  {
    get { return Instance.screenResolution; }
    set
    {
      if (Instance.screenResolution != value)
      {
        Instance.screenResolution = value;
        DirtyEditor();  
      }
    }
  }
  
  public static ElreviaBuildTarget ElreviaTarget
  {
    get { return Instance.elreviaTarget; }
    set
    {
      if (Instance.elreviaTarget != value)
      {
        Instance.elreviaTarget = value;
        UpdateBundleExportPath();
        DirtyEditor();  
      }
    }
  }

  public static bool UncompressedBundle
  {
    get { return Instance.uncompressedBundle; }
    set
    {
      if (Instance.uncompressedBundle != value)
      {
        Instance.uncompressedBundle = value;
        DirtyEditor();  
      }
    }
  }

	public static void UpdateBundleExportPath() {
		// Joins the root, the lower-cased target name and a slash, so "/AssetBundlesForServer/"
		// with iOS gives "/AssetBundlesForServer/ios/"; it writes the field directly and leaves
		// DirtyEditor to the caller.
		Instance.bundleExportPath = Instance.bundleExportRoot + Instance.elreviaTarget.ToString().ToLower() + "/";
	}
	
	public static void UseDefaultPaths()
	{
		// Fields are assigned directly, skipping the setters' change checks, and art source,
		// resolution, target and compression keep their current values.
		Instance.serverRoot = defaultServerRoot;
		// The path field receives folder and file name joined as "Configs/atlasConfig.xml", while
		// atlasConfigFileName is left as it was.
		Instance.atlasConfigPath = defaultAtlasConfigPath + defaultAtlasConfigFileName;
		Instance.bundleExportRoot = defaultBundleExportRoot;
		Instance.localBundlePath = defaultLocalBundlePath;
		Instance.artResourcesPath = defaultArtResourcePath;
		UpdateBundleExportPath();
		DirtyEditor();
	}
	
	private static void DirtyEditor()
    {
    }
}
