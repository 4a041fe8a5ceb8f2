using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the downloaded asset bundles (atlas and audio art) in a cache folder. Bundles are art: none is shipped,
/// so nothing needs downloading.
/// </summary>
public class AssetBundleManager
{
    private static AssetBundleManager instance;

    public static AssetBundleManager Instance {
        get {
            if (instance == null) {
                instance = new AssetBundleManager();
            }
            return instance;
        }
    }

    public bool IsInitialized { get; private set; }
    public bool InitializationFailed { get; private set; }

    private string CachePath {
        get { return Path.Combine(Application.temporaryCachePath, "AssetBundles"); }
    }

    public void InitializeAsync() {
        try {
            Directory.CreateDirectory(CachePath);
            IsInitialized = true;
        } catch (IOException) {
            InitializationFailed = true;
        }
    }

    public bool IsCached(string url) {
        return File.Exists(Path.Combine(CachePath, Path.GetFileName(url)));
    }
}
