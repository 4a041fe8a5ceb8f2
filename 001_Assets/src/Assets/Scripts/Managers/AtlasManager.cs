/*
 * Keeps one persistent instance that loads, for the current scene, the UI atlases from Resources
 * and drops the rest. Initialize only picks the screen resolution and sets isInitialized.
 * LoadRequiredAtlases reads DataManager's current scene and gathers the lists named Always or
 * after that scene. It loads each missing atlas, one per frame, and remembers the atlas in the
 * Background group. isLoaded stays false during that pass, so WaitLoaded callers resume only after
 * it ends. UnloadUnusedAtlases clears the references that the scene's lists do not hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;

/// <summary>
/// Loads the UI atlases a scene needs (lists named after a LoadMode or a scene, set in the inspector) from
/// Resources/Atlas/, and unloads the others. Atlases are art: the shipped lists are empty.
/// </summary>
public class AtlasManager : MonoBehaviour {
    private const string atlasResourcesPath = "Atlas/";
    private const string backgroundGroup = "Background";

    public static AtlasManager instance;
    public static bool isInitialized { get; private set; }
    public static bool isLoaded { get; private set; }

    public List<AtlasList> atlasLists = new List<AtlasList>();

    public ResolutionType screenResolution { get; private set; }
    public AtlasData CurrentBackgroundAtlas { get; private set; }

    private SceneMode atlasSceneMode = SceneMode.NONE;

    /// <summary>
    /// A second copy destroys its own object and returns before taking instance, so the first copy
    /// survives scene loads.
    /// </summary>
    private void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator Initialize(SlingoConfig config) {
        screenResolution = ResolutionChooser.ChooseResolution();
        isInitialized = true;
        yield break;
    }

    public IEnumerator WaitInitialized() {
        while (!isInitialized) {
            yield return null;
        }
    }

    public IEnumerator WaitLoaded() {
        while (!isLoaded) {
            yield return null;
        }
    }

    public SceneMode GetAtlasSceneMode() {
        return atlasSceneMode;
    }

    public List<AtlasData> GetAtlasDataRequiredByScene(SceneMode scene) {
        // the seven maps share the MapMode atlases
        string sceneName = scene.ToString().StartsWith(SceneMode.MapMode.ToString()) ? SceneMode.MapMode.ToString() : scene.ToString();
        List<AtlasData> required = new List<AtlasData>();
        foreach (AtlasList list in atlasLists) {
            // A list counts when its name is Always or the scene name, so an atlas listed in both
            // is added twice.
            if (list.name == LoadMode.Always.ToString() || list.name == sceneName) {
                required.AddRange(list.atlasList);
            }
        }
        return required;
    }

    public IEnumerator LoadRequiredAtlases() {
        isLoaded = false;
        SceneMode scene = DataManager.Instance.CurrentScene;
        // Reset so that a scene with no Background-group atlas leaves this null; when several
        // match, the last one in list order wins.
        CurrentBackgroundAtlas = null;
        foreach (AtlasData data in GetAtlasDataRequiredByScene(scene)) {
            if (data.atlas == null) {
                data.atlas = Resources.Load<UIAtlas>(atlasResourcesPath + data.id);
            }
            if (data.group == backgroundGroup) {
                CurrentBackgroundAtlas = data;
            }
            // Yields after each atlas, so a long list spreads its loads over frames.
            yield return null;
        }
        atlasSceneMode = scene;
        isLoaded = true;
    }

    /// <summary>Drops the atlases the current scene does not need; on the first run also the assets nothing uses.</summary>
    public void UnloadUnusedAtlases(bool firstRun = false) {
        List<AtlasData> required = GetAtlasDataRequiredByScene(DataManager.Instance.CurrentScene);
        foreach (AtlasList list in atlasLists) {
            foreach (AtlasData data in list) {
                // Clearing the reference alone does not free the asset; Unity frees it when unused
                // assets are unloaded, which happens here only when firstRun is true.
                if (data.atlas != null && !required.Contains(data)) {
                    data.atlas = null;
                }
            }
        }
        if (firstRun) {
            Resources.UnloadUnusedAssets();
        }
    }
}
