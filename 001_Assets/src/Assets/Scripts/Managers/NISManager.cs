/*
 * Plays bundled full-screen movies at set points in the game from one object that survives scene
 * loads. Both public entry points read a movie name from the config that DataManager returns. They
 * skip playback in the editor, on device models whose name contains the listed token, and when the
 * name is empty; otherwise they pass the name to PlayMovie. The level-dependent entry point first
 * looks up the current level through SlingoKingdom and goes on only for level "L1".
 */
using System;
using UnityEngine;
using com.pellano.slingo.data;
using TelmeVan.Debugging;

public class NISManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject in Awake,
    /// so this reference keeps pointing at the surviving object.
    /// </summary>
    public static NISManager instance;

    private void Awake()
    {
		// Keep this class living forever.
		if (instance != null)
		{
			// A copy that wakes later, for example when a scene holding another NISManager loads,
			// removes itself before it can overwrite instance.
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
  
    }

    /// <summary>
    /// Gets the level data associated with the current game
    /// </summary>
    private LevelData GetCurrentLevelData()
    {
        // Returns null when no game is running or the config has not loaded, so callers must
        // null-check the result before reading levelId.
        if (SlingoKingdom.instance != null && SlingoKingdom.instance.currentGame != null)
        {

            var gameData = SlingoKingdom.instance.currentGame.gameData;

            // make sure data manager is intialized
            if (DataManager.Instance != null && DataManager.Instance.GetSlingoConfig() != null)
            {
                // The config check only decides whether to return; the level data itself comes
                // from the current game's data.
                return gameData.LevelData;
            }
        }
        return null;
    }

    public void ShowEndInitialMapNIS()
    {
        var config = DataManager.Instance.GetSlingoConfig();
        var endNisName = config.EndNis;
        // Playback is skipped in the editor, on device models whose name contains the listed
        // token, and when the config has no end movie name.
        if (!Application.isEditor && SystemInfo.deviceModel.IndexOf("SGHI337") == -1 && !string.IsNullOrEmpty(endNisName))
        {
            PlayMovie(endNisName);
        }
    }

    /// <summary>
    /// Looks at the current game and show pre-game NIS movie if required
    /// </summary>
    public void startOutroNIS()
    {
        var levelData = GetCurrentLevelData();
        // Only level "L1" gets a movie; a null level or any other id returns without reading the
        // config.
        if (levelData != null && levelData.levelId == "L1")
        {
            var config = DataManager.Instance.GetSlingoConfig();
            var nisName = string.Empty;

            // The outer check already limits this to "L1", so nisName always ends up as StartNis
            // here.
            switch (levelData.levelId)
            {
                case "L1":
                    {
                        nisName = config.StartNis;
                        break;
                    }
            }
            if (!Application.isEditor && SystemInfo.deviceModel.IndexOf("SGHI337") == -1 && !string.IsNullOrEmpty(nisName))
            {
                PlayMovie(nisName);
            }
        }
    }

    private void PlayMovie(string videoName)
    {
        // Hidden shows no controls and lets the movie play through, and AspectFit scales it to fit
        // the screen, filling the spare area with black.
        bool result = Handheld.PlayFullScreenMovie(videoName, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
        // The result only decides which of the two messages is logged.
        if (result)
        {
            Debug.LogError("^^Finished playing bundled movie: " + videoName);
        }
        else
        {
            Debug.LogError("^^Could not find movie in build: " + videoName);
        }
    }

    private string GetFullDownloadPath(string name)
    {
        // Joins the persistent data folder and the name with a forward slash; for example
        // "clip.mp4" becomes persistentDataPath followed by "/clip.mp4".
        string downloadPath = Application.persistentDataPath + "/" + name;
        return downloadPath;
    }

    private string ConstructMovieName(string levelId)
    {
        string suffix; 
        // The resolution suffix comes from AtlasManager when it exists and falls back to SD
        // otherwise.
        if (AtlasManager.instance != null)
        {
            suffix = AtlasManager.instance.screenResolution.ToString();
        }
        else
        {
            suffix = ResolutionType.SD.ToString();
        }
        // For example, level "L2" at SD resolution gives "SLI_NIS_L2_SD.mp4".
        string movieName = "SLI_NIS_" + levelId + "_" + suffix + ".mp4";
        return movieName;
    }
}
