using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.log;
using com.pellano.slingo.utils;
using com.pellano.network;

public class SceneManager : MonoBehaviour
{	
	public AtlasManager atlasManagerPrefab;
	public AudioManager audioManagerPrefab;
	public List<BaseManager> managerPrefabs;
	
	/// <summary>
	/// Sets up logging, crash handling and shared managers before the first scene is loaded.
	/// </summary>
	private void Awake() {
		MainThreadQueue.Initialize();
		BWLogger.SetLogger(new UnityLogger());
		com.pellano.mcm.TweaksDescriptions.Setup();
		CrashUtils.Init();

		// The atlas and audio managers are created only if no instance exists yet.
		if (AtlasManager.instance == null) {
			Instantiate(atlasManagerPrefab);
		}
		if (AudioManager.instance == null) {
			Instantiate(audioManagerPrefab);
		}
		
		foreach(BaseManager manager in managerPrefabs) {
			// Finds live objects of the prefab's exact runtime type.
			BaseManager[] managers = (BaseManager[]) FindObjectsOfType(manager.GetType());
			
			// if the manager type has NOT BEEN INITIALIZED, instantiate a manager
			if (managers == null || managers.Length == 0) {
				BaseManager instantiatedManager = Instantiate(manager);
			}
			// delete any duplicates!!! 
			// this may occur if we return to the Title Screen from having played the game
			// as the game might already have a manager for itself
			if (managers.Length > 1) {
				// Keeps the first initialized copy, or the first one found if none is initialized,
				// and destroys the rest.
				BaseManager firstInitializedManager = null;
				foreach (BaseManager mgr in managers) {
					if (mgr.IsInitialized()) {
						firstInitializedManager = mgr;
						break;
					}
				}
				if (firstInitializedManager == null) {
					firstInitializedManager = managers[0];
				}
				foreach (BaseManager mgr in managers) {
					if (mgr != firstInitializedManager) {
						Destroy(mgr.gameObject);
					}
				}
			}
		}
		// Runs last, so every manager exists before a scene loads.
		LoadFirstScene();
	}
	
	private void LoadFirstScene() {
		try {
			SceneMode sceneToStart = ParseFirstScene();
			// always load the title screen if we're at "not_set"
			if (sceneToStart == SceneMode.NotSet) {
				sceneToStart = SceneMode.TitleScreenMode;
				DataManager.Instance.CurrentScene = SceneMode.TitleScreenMode;
				Application.LoadLevel(SceneMode.TitleScreenMode.ToString());
			}
			else if (!LoadingManager.isInitialized && sceneToStart != SceneMode.LoadingMode && sceneToStart != SceneMode.TitleScreenMode) {
				LoadingManager.SwitchToScene(sceneToStart);
			}
		}
		catch(Exception e) {
			throw new Exception("Error - Unable to load first scene: " + e.Message);
		}
	}
	
	private SceneMode ParseFirstScene() {
		// The loaded scene name must match a SceneMode member exactly; otherwise Enum.Parse throws
		// and LoadFirstScene rethrows.
		SceneMode sceneMode = (SceneMode) Enum.Parse(typeof(SceneMode), Application.loadedLevelName);
		return sceneMode;
	}	
	
	// url must be in the format of
	// slingo://?source=push_message&senderId=xxx&shareId=yyy
/*
	slingo://?	the beginning of the deep link scheme
	source=push_message&	the source that the link was triggered from
	senderId=xxx&	the senderId param
	shareId=yyy	the shareId param
	
	slingo://?source=xxx&senderId=yyy&shareId=zzz 
 */
	public void OnDeepLink(string url) {
		try {
			Uri deepLinkURL = new Uri(url);
			
			if (deepLinkURL.Scheme == "slingo") {
				// Get the query string from the URL.
				// parse querystring for key-values
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				if (deepLinkURL.Query.Length == 0) {
					throw new Exception(string.Format("Deep link string '{0}' did not contain any query data.", url));
				}
				
				// Substring(1) drops the leading '?'. Pairs without '=' are ignored, "a=b=c" keeps
				// "b", and a repeated key keeps its last value.
				string[] pairs = deepLinkURL.Query.Substring(1).Split('&');
				foreach(string pair in pairs) {
					string[] keyAndValue = pair.Split('=');
					if (keyAndValue.Length >= 2) {
						parameters[WWW.UnEscapeURL(keyAndValue[0])] = WWW.UnEscapeURL(keyAndValue[1]);
					}
				}
				
				// A claim needs both ids. source=push_message gives the source
				// "gift_via_push_message".
				if (parameters.ContainsKey("senderId") && parameters.ContainsKey("shareId")) {
					string source = "gift_via_unknown";
					if (parameters.ContainsKey("source")) {
						source = "gift_via_" + parameters["source"];
					}
					NetworkWrapper.Instance.ClaimShareId(parameters["shareId"], parameters["senderId"], source, false);
				}
			}
		}
		catch (Exception) {
		}
	}

	/// <summary>
	/// The parameter is unused; its default allows calls with or without an argument.
	/// </summary>
	public void OnMemoryWarning(string unused="") {
		CleanMemory();
	}
	
	private void CleanMemory() {
		// Managed garbage is collected before assets no longer referenced are unloaded.
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}
}
