using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Asset Bundle loading example.
/// 
/// Testing with this script allows you to profile the cost of loading bundles with a local webserver
/// in your editor.
/// The intent is to use this to help migrate to using iOS's native WWW interface for loading bundles versus
/// the TelmeVan library. 
/// 
/// NOTE: valid for standalone asset bundles only.
/// 
/// To test, add this script to a GameObject in a test scene. Check the window to test after setting the URL of your webserver.
/// You are expected to bring up your own local webserver (such as LAMP) in order to serve-up your files.
/// e.g. http://127.0.0.1/assetbundles/ChannelConfiguration.unity3d
/// 
/// </summary>
public class LoadingTest : MonoBehaviour {
    private string BundleURL = "http://cdn.studio.example/slingo-adventure-mobile/android/999.9.9.78945-ContentBranch.qa.913/DI/DIRetina.unity3d";
    private string AssetName = string.Empty; // when empty, no asset name is specified.
	/// <summary>
	/// Cache key alongside the URL: the same version reuses the cached copy, and a new number
	/// forces a new download.
	/// </summary>
	private int version = 1; // specify a version so that it the same file is not downloaded repeatedly
	
	void Start() {
		StartCoroutine(DownloadAndCache ());
	}
	
	/// <summary>
	/// Runs as a coroutine, so each yield gives control back to Unity for one frame while the
	/// download is polled.
	/// </summary>
	IEnumerator DownloadAndCache () {
		// Wait for the Caching system to be ready
		while (!Caching.ready) {
			yield return null;
		}
		
        // version is the version of the bundle to be loaded.
        // If version value changes, then data is automatically re-downloaded from server
		using(WWW www = WWW.LoadFromCacheOrDownload (BundleURL, version)) {
            while (!www.isDone)
            {
                Debug.Log("<b>TEST PROGRESS: </b>" + www.progress);

			    yield return null;
            }

            yield return www; // Wait for download to complete

            if (www.error != null)
            {
                // Throwing here ends the coroutine, so nothing is instantiated for a failed
                // download.
                throw new Exception("WWW download had an error:" + www.error);
            }

			AssetBundle bundle = www.assetBundle;

            // An empty AssetName means the bundle's main asset; otherwise that named asset is
            // loaded.
            if(AssetName == string.Empty) {
				Instantiate(bundle.mainAsset);
            } else {
				Instantiate(bundle.LoadAsset(AssetName));
            }
			// False keeps the objects already instantiated from the bundle alive.
			bundle.Unload(false); // Unload the compressed contents
		}
	}
}
