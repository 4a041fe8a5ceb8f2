/*
 * Drives game startup and scene changes. A coroutine sets up configuration, networking and
 * analytics, ads, atlas, data, purchase, asset bundle and audio managers in sequence, then loads
 * the scene stored in DataManager.CurrentScene. Progress is kept as four fractions (init, audio,
 * atlas, scene), and Update blends them into the progress bar every frame. Download events raise
 * the atlas and audio fractions and switch the label to a percentage. When a stage fails, the run
 * sets InitializationFailed, waits for open popups to close and forces the title screen, while an
 * ERROR popup stops the coroutines outright. The static helpers pick map scenes and switch scenes
 * by recording the target in DataManager.CurrentScene, which StartWork reads, and then loading the
 * LoadingMode scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.profile;
using UnityEngine;

public class LoadingManager : MonoBehaviour {
    /// <summary>
    /// Weights of the four progress fractions. They sum to 1.0, so the bar is full only when every
    /// fraction reaches 1.
    /// </summary>
    private const float INIT_WEIGHT = 0.2f;
    private const float AUDIO_WEIGHT = 0.25f;
    private const float ATLAS_WEIGHT = 0.5f;
    private const float SCENE_WEIGHT = 0.05f;

    /// <summary>
    /// Position in loadingMessages. GetNextLoadingMessage advances it by loadingMessageIncrement
    /// each time a new message is shown.
    /// </summary>
    private int loadingMessageIndex;
    private int loadingMessageIncrement;

    /// <summary>
    /// Set to true only after StartWork has finished setting up the managers, just before assets
    /// are unloaded and the next scene is loaded. Nothing in this class resets it.
    /// </summary>
    public static bool isInitialized { get; private set; }
    /// <summary>
    /// Set by any failed stage. StartWork checks it after the network step to decide whether to
    /// stop.
    /// </summary>
    public static bool InitializationFailed { get; private set; }

    public UISprite logo;
    public UILabel uiLoadingLabel;
    public UILabel uiProgressText;
    public UISlider uiSlider;

    private float InitProgress;
    private float AudioProgress;
    private float AtlasProgress;
    private float SceneProgress;

    public ProgressBar progressBar;
    public DownloadIndicator DownloadIcon;

    /// <summary>
    /// Becomes true when a download event reports an uncached asset. While it is set, progress
    /// events show a download percentage instead of rotating messages.
    /// </summary>
    private bool downloadingMode;
    /// <summary>
    /// Count of finished setup steps. UpdateProgress divides it by loadSteps, so 3 steps give
    /// InitProgress 3/6 = 0.5.
    /// </summary>
    private float completedSteps;
    private float loadSteps = 6f;

    /// <summary>
    /// Split used for the download percentage text. Atlases count twice as much as audio, and the
    /// two thirds sum to 1.
    /// </summary>
    private const float AUDIO_DOWNLOAD_PROPORTIONAL_WEIGHT = (1f / 3f);
    private const float ATLAS_DOWNLOAD_PROPORTIONAL_WEIGHT = 2f / 3f;

    private string[] loadingMessages = {
        "Polishing numbers...", "Feeding Devilkins...",      "Rebuilding reels...", "Setting blockers...",
        "Preparing Power Ups..", "Painting map...",          "Discovering world...", "Filling Hopper...",
        "Adding Coins...",       "Placing chickens...",      "Importing floating rocks...",
        "Acquiring chickens",    "Composing music...",       "Organizing ones and zeros...", "Grabbing Slingos...",
        "Picking up power ups...",      "Sorting clouds...",     "Fetching mail...",
        "Adjusting mood lighting...",   "Writing grocery list...","Packing snacks...",
        "Battening the hatches...",     "Releasing the gators...","Inflating islands...",
        "Cooling snow...",              "Filling rivers...",     "Cleaning Slingo Vision...",   "Mixing playlist...",
        "Piling Slingos...",            "Counting seconds...",   "Dressing Scarecrow...",       "Draining Swamp...",
        "Wrapping gifts...",            "Packing suitcase...",   "Building bridges...",         "Barnraising...",
        "Digging tunnels...",           "Shoring up caves...",   "Looping paths...",            "Sharpening horns...",
        "Fluffing clouds...",           "Opening store...",      "Bundling spinners..."
    };

    /// <summary>
    /// The flag is static and survives earlier loading runs, so it is cleared before setup starts
    /// again.
    /// </summary>
    private void Start() {
        InitializationFailed = false;
        StartCoroutine(StartWork());
    }

    private void Update() {
        // Example: init 0.5, atlas 0.4 and the others 0 give 0.5*0.2 + 0.4*0.5 = 0.3 on the bar.
        progressBar.SetProgress(InitProgress * INIT_WEIGHT + AudioProgress * AUDIO_WEIGHT + AtlasProgress * ATLAS_WEIGHT + SceneProgress * SCENE_WEIGHT);
    }

    /// <summary>
    /// Removes the popup listener that StartWork adds. The title-screen shortcut in StartWork
    /// returns before that listener is added.
    /// </summary>
    void OnDestroy() {
        EventDispatcher.RemoveListener(SlingoEventType.POPUP_PUSH, OnPopupPushEvent);
    }

    /// <summary>
    /// Runs the startup sequence. Each yield on a nested coroutine waits for that stage to finish,
    /// and each failure path ends with yield break so later stages do not run.
    /// </summary>
    private System.Collections.IEnumerator StartWork() {
        // A title-screen target loads that scene directly and skips all manager setup.
        if (DataManager.Instance.CurrentScene == SceneMode.TitleScreenMode) {
            AsyncOperation async = Application.LoadLevelAsync(DataManager.Instance.CurrentScene.ToString());
            yield return async;
            yield break;
        }

        InitLoadingMessages();
        Shader.EnableKeyword("SHADER_ANDROID");
        InitProgress = 0f;
        AudioProgress = 0f;
        AtlasProgress = 0f;
        SceneProgress = 0f;
        logo.gameObject.SetActive(true);
        uiProgressText.gameObject.SetActive(true);
        uiProgressText.text = GetNextLoadingMessage();

        DrareVanEventListener.Instance.ListenStart();

        // Lets an ERROR popup shown during setup abort the coroutines through OnPopupPushEvent.
        EventDispatcher.AddListener(SlingoEventType.POPUP_PUSH, OnPopupPushEvent);

        // Start setting up the configuration manager
        if (!ConfigManager.Instance.IsInitialized()) {
            // Written only when the key is absent, so it keeps the time of the first launch.
            if (!PlayerPrefs.HasKey("installDate")) {
                PlayerPrefs.SetString("installDate", DateTime.Now.ToString());
                PlayerPrefs.Save();
            }

            using (new TimeProfiler("Config", true)) {
                // Initialize runs as its own coroutine, and this run waits on WaitInitialized for
                // it to complete.
                StartCoroutine(ConfigManager.Instance.Initialize());
                yield return StartCoroutine(ConfigManager.Instance.WaitInitialized());
            }
        }

        completedSteps++;
        UpdateProgress();

        // Started without waiting. Its state is polled later by the loops that check
        // IsInitialized.
        AssetBundleManager.Instance.InitializeAsync();

        DrareVanManager.Instance.StartSession(ConfigManager.Instance.Config);

        //Connect to swrve server and update with current user info
        SlingoConfig config = ConfigManager.Instance.Config;
        if (!NetworkWrapper.Instance.IsInitialized()) {
            // Stays empty when the swrveEnabled tweak is off, and is passed to Initialize as it
            // is.
            string swrveUserId = string.Empty;
            if (TelmeVan.Development.MCM.Tweaks.GetBool("swrveEnabled", true)) {
                swrveUserId = NetworkWrapper.Instance.InitializeSwrve(config);
            }
            if (TelmeVan.Development.MCM.Tweaks.GetBool("pellaNoAnalyticsEnabled", true)) {
                NetworkWrapper.Instance.InitializePellaNoAnalytics(config);
            }

            string uid = DataManager.Instance.LoadUserIdData();
            // When no user id is stored, a persistent generated id is used instead.
            if (uid == string.Empty) {
                uid = com.pellano.slingo.utils.SystemUtils.GetOrGeneratePersistentId();
            }

            using (new TimeProfiler("Network Wrapper", true)) {
                // Runs on TelmeVan.Core.Coroutiner rather than on this component. The final
                // callback is the failure path: it sets the flag and shows a native dialog, and
                // closing that dialog forces the title screen.
                yield return TelmeVan.Core.Coroutiner.StartCoroutine(NetworkWrapper.Instance.Initialize(config.GameServer, uid, config,
                                                                                     swrveUserId,
                                                                                     null,
                                                                                     () => {
                        LoadingManager.InitializationFailed = true;
                        MobileNativeMessage msg = new MobileNativeMessage(Localization.Get("connection_prompt_dialog_title"), Localization.Get("connection_prompt_dialog_caption"));
                        msg.OnComplete += () => {
                                LoadingManager.ForceTitleScreen();
                            };
                    })
                                );

                // Stops here after a failed connection, because the dialog callback handles the
                // scene change.
                if (InitializationFailed) {
                    yield break;
                }
            }
        }

        // When the client needs an update, setup stops and the title screen is loaded instead.
        if (NetworkWrapper.Instance.IsUpdateRequired) {
            uiProgressText.text = "Update Required";
            LoadingManager.SwitchToScene(SceneMode.TitleScreenMode);
            yield break;
        }

        RewardAdsManager.Instance.Init(DataManager.Instance.serverConfig);
        com.pellano.slingo.AdManager.instance.CreateAndPreloadAdIfNonExistent();

        completedSteps++;
        UpdateProgress();

        // Start setting up the atlas manager
        if (AtlasManager.instance != null && !AtlasManager.isInitialized) {
            using (new TimeProfiler("Atlas Manager", true)) {
                // Not awaited, so atlas setup runs alongside the remaining steps. LoadNextScene
                // waits for it later with WaitInitialized.
                StartCoroutine(AtlasManager.instance.Initialize(ConfigManager.Instance.Config));
            }
        }

        completedSteps++;
        UpdateProgress();

        // Start setting up the data manager
        if (!DataManager.Instance.IsInitialized()) {
            Player player;
            using (new TimeProfiler("Data Manager", true)) {
                yield return StartCoroutine(DataManager.Instance.Initialize(ConfigManager.Instance.Config));
                player = DataManager.Instance.GetCurrentPlayer();
                // When no scene was requested, a player with no MaximumLevelIdReached starts level
                // L1 through SwitchToLevel. Anyone else, including the case where there is no
                // player, goes to the map for MaximumAvailableMapReached. A MapMode request is
                // also resolved to that specific map.
                if (DataManager.Instance.CurrentScene == SceneMode.NONE) {
                    if (player != null) {
                        if (player.MaximumLevelIdReached == null) {
                            LoadingManager.SwitchToLevel("L1");
                        } else {
                            DataManager.Instance.CurrentScene = LoadingManager.GetMaxUnlockedMapScene();
                        }
                    } else {
                        DataManager.Instance.CurrentScene = LoadingManager.GetMaxUnlockedMapScene();
                    }
                } else if (DataManager.Instance.CurrentScene == SceneMode.MapMode) {
                    DataManager.Instance.CurrentScene = LoadingManager.GetMaxUnlockedMapScene();
                }
            }

            if (player != null) {
                // Needs the player's UserId, so it runs only when a player exists.
                RewardAdsManager.Instance.SetApplicationsIds(TelmeVan.Development.MCM.Tweaks.Get("supersonicAppId", config.SupersonicId), player.UserId);
            }
        }

        // needed for purchase manager
        completedSteps++;
        UpdateProgress();

        // Start setting up the purchase manager
        completedSteps++;
        UpdateProgress();

        // Polls once per frame until the asset bundle manager started above is ready. If it fails,
        // an offline dialog is pushed, and after one frame the run waits until no popups remain,
        // then abandons to the title screen.
        while (!AssetBundleManager.Instance.IsInitialized) {
            if (AssetBundleManager.Instance.InitializationFailed) {
                GameObject go = PopupManager.Instance.RequestPushDialog(DialogType.WIFI_ASSET_DOWNLOAD);
                WifiAssetDownloadController popup = go.GetComponent<WifiAssetDownloadController>();
                popup.Configure(WifiAssetDownloadController.ConnectionState.OFFLINE);
                yield return null;
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null;
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }
            yield return null;
        }

        using (new TimeProfiler("Asset Bundles", true)) {
            // Checks the atlases needed by the chosen scene before any download starts. This step
            // ends the run itself when the device is offline.
            yield return StartCoroutine(CheckForAssetBundles(DataManager.Instance.CurrentScene));
        }

        if (!PurchaseManager.instance.IsInitialized()) {
            using (new TimeProfiler("Purchase Manager", true)) {
                yield return StartCoroutine(PurchaseManager.instance.Initialize());
            }
        }

        completedSteps++;
        UpdateProgress();

        while (!AssetBundleManager.Instance.IsInitialized) {
            if (AssetBundleManager.Instance.InitializationFailed) {
                GameObject go = PopupManager.Instance.RequestPushDialog(DialogType.WIFI_ASSET_DOWNLOAD);
                WifiAssetDownloadController popup = go.GetComponent<WifiAssetDownloadController>();
                popup.Configure(WifiAssetDownloadController.ConnectionState.OFFLINE);
                yield return null;
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null;
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }
            yield return null;
        }

        if (!AudioManager.instance.IsInitialized()) {
            using (new TimeProfiler("Audio Manager 1", true)) {
                // Checked before adding so the handler is never registered twice, since
                // LoadNextScene adds the same one.
                if (!EventDispatcher.HasListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle)) {
                    EventDispatcher.AddListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle);
                }

                yield return StartCoroutine(AudioManager.instance.Initialize());

                if (EventDispatcher.HasListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle)) {
                    EventDispatcher.RemoveListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle);
                }
            }

            // Audio failed: waits until every open popup is closed, then abandons to the title
            // screen.
            if (!AudioManager.instance.IsInitialized()) {
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null;
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }

            AudioProgress = 1f;
        }

        // Marks the init part of the bar complete, whatever step count has been reached.
        InitProgress = 1f;

        completedSteps++;
        isInitialized = true;

        using (new TimeProfiler("Unload Assets", true)) {
            if (TelmeVan.Development.MCM.Tweaks.GetBool("UnloadAsset.1", true)) {
                yield return StartCoroutine(UnloadAssets());
            }
        }
        using (new TimeProfiler("Load NextScene", true)) {
            yield return StartCoroutine(LoadNextScene());
        }
    }

    /// <summary>
    /// Drops atlases that are no longer used, then lets Unity free unreferenced assets. The yield
    /// waits for that to finish.
    /// </summary>
    private System.Collections.IEnumerator UnloadAssets() {
        AtlasManager.instance.UnloadUnusedAtlases();

        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads the atlases and audio for the target scene while reporting download progress, then
    /// switches scenes once the bar has caught up.
    /// </summary>
    private System.Collections.IEnumerator LoadNextScene() {
        NetworkWrapper.Instance.FetchGameConfig();

        // A target of NONE or the loading scene falls back to the title screen, so the loading
        // scene is not loaded again.
        if (DataManager.Instance.CurrentScene == SceneMode.NONE || DataManager.Instance.CurrentScene == SceneMode.LoadingMode) {
            DataManager.Instance.CurrentScene = SceneMode.TitleScreenMode;
        }

        if (!EventDispatcher.HasListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle)) {
            EventDispatcher.AddListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle);
        }

        // Read before LoadRequiredAtlases runs. When the atlas manager reports NONE, unused
        // atlases are unloaded after loading.
        bool firstRun = AtlasManager.instance.GetAtlasSceneMode() == SceneMode.NONE;

        using (new TimeProfiler("Loading/Downloading Asset Bundles", true)) {
            if (!AtlasManager.isInitialized) {
                yield return StartCoroutine(AtlasManager.instance.WaitInitialized());
            }

            yield return StartCoroutine(AtlasManager.instance.LoadRequiredAtlases());

            // When atlases fail to load, the run waits for any open popups to close before forcing
            // the title screen.
            if (!AtlasManager.isLoaded) {
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null; // wait for the button callback
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }

            yield return StartCoroutine(AtlasManager.instance.WaitLoaded());
            AtlasProgress = 1f;
        }

        //hide SW icon when progress goes 100%
        DownloadIcon.FadeOut();
        // Clearing download mode sends later progress events back to UpdateProgress and its
        // rotating messages.
        downloadingMode = false;
        UpdateProgress();

        if (firstRun && TelmeVan.Development.MCM.Tweaks.GetBool("UnloadAsset.2", true)) {
            AtlasManager.instance.UnloadUnusedAtlases(firstRun);
        }

        using (new TimeProfiler("Audio Manager 2", true)) {
            // Initialize is called again here, now that the atlases are in place, whether or not
            // the first audio step ran.
            yield return StartCoroutine(AudioManager.instance.Initialize());

            if (!AudioManager.instance.IsInitialized()) {
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null; // wait for the button callback
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }

            AudioProgress = 1f;
        }

        if (EventDispatcher.HasListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle)) {
            EventDispatcher.RemoveListener(SlingoEventType.UPDATE_DOWNLOAD, OnUpdateDownloadAssetBundle);
        }

        // Waits for the bar's animation to end so it visibly reaches its value before the scene
        // changes.
        while (progressBar.IsLerping()) {
            yield return null;
        }

        using (new TimeProfiler("Load Level Async", true)) {
            AsyncOperation async = Application.LoadLevelAsync(DataManager.Instance.CurrentScene.ToString());
            // SceneProgress follows the async load each frame, filling the last 5% weight of the
            // bar.
            while (!async.isDone) {
                SceneProgress = async.progress;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Uses index 0 when there is no data manager or no player, then converts the index through
    /// GetMapSceneViaIndex.
    /// </summary>
    public static SceneMode GetLastPlayedMapScene() {
        SceneMode sceneMode = SceneMode.NONE;
        int lastPlayedMap = 0;
        DataManager datamanager = DataManager.Instance;
        if (datamanager != null) {
            Player player = datamanager.GetCurrentPlayer();
            if (player != null) {
                lastPlayedMap = player.LastPlayedMap;
            }
        }
        sceneMode = GetMapSceneViaIndex(lastPlayedMap);
        return sceneMode;
    }

    /// <summary>
    /// Same lookup as GetLastPlayedMapScene, but driven by MaximumAvailableMapReached instead of
    /// LastPlayedMap.
    /// </summary>
    public static SceneMode GetMaxUnlockedMapScene() {
        SceneMode sceneMode = SceneMode.NONE;
        int maximumAvailableMapReached = 0; // what is available to the player, not what they "unlocked", ie. finished for decimal types
        DataManager datamanager = DataManager.Instance;
        if (datamanager != null) {
            Player player = datamanager.GetCurrentPlayer();
            if (player != null) {
                maximumAvailableMapReached = player.MaximumAvailableMapReached;
            }
        }
        sceneMode = GetMapSceneViaIndex(maximumAvailableMapReached);
        return sceneMode;
    }

    /// <summary>
    /// Converts a 1-based map index to a scene by name. Indexes above 7 are capped at 7, the index
    /// minus 1 is cast to MapScene, and that name is looked up in SceneMode. Example: 9 becomes 7,
    /// which gives MapScene value 6. If the value has no matching SceneMode name, including a value
    /// with no named MapScene member, the result is MapMode.
    /// </summary>
    public static SceneMode GetMapSceneViaIndex(int mapIndex) {
        SceneMode sceneMode = SceneMode.NONE;
        if (mapIndex > 7) {
            mapIndex = 7;
        }

        MapScene mapScene = (MapScene)(mapIndex - 1);
        if (Enum.IsDefined(typeof(SceneMode), mapScene.ToString())) {
            sceneMode = (SceneMode)Enum.Parse(typeof(SceneMode), mapScene.ToString());
        } else {
            sceneMode = SceneMode.MapMode;
        }
        return sceneMode;
    }

    /// <summary>
    /// Unloads unused atlases. Then, if the target differs from the current scene (NONE always
    /// qualifies), it records the target and loads the LoadingMode scene. NONE and TitleScreenMode
    /// targets fire no loading-start event.
    /// </summary>
    public static void SwitchToScene(SceneMode sceneToSwitch) {
        AtlasManager.instance.UnloadUnusedAtlases();

        if (DataManager.Instance.CurrentScene != sceneToSwitch || sceneToSwitch == SceneMode.NONE) {
            switch (sceneToSwitch) {
            case SceneMode.NONE:
            case SceneMode.TitleScreenMode:
                break;
            default:
                TelmeVan.Core.Coroutiner.StartCoroutine(FireLoadingStartEventWhenReady(sceneToSwitch.ToString()));
                break;
            }

            DataManager.Instance.CurrentScene = sceneToSwitch;

            TelmeVan.Core.Coroutiner.StartCoroutine(LoadLevelAsync(SceneMode.LoadingMode.ToString()));
        }
    }

    /// <summary>
    /// Polls each frame until the analytics plugin reports ready, and only then sends the
    /// loading-start event.
    /// </summary>
    static System.Collections.IEnumerator FireLoadingStartEventWhenReady(string sceneToSwitch) {
        while (!NetworkWrapper.Instance.IsPellaNoAnalyticsPluginReady) {
            yield return null;
        }

        DrareVanManager.Instance.LoadingStartEvent(sceneToSwitch);
    }

    /// <summary>
    /// A synchronous load. It is skipped when the title screen is already current, so that scene is
    /// not reloaded.
    /// </summary>
    public static void ForceTitleScreen() {
        if (DataManager.Instance.CurrentScene != SceneMode.TitleScreenMode) {
            DataManager.Instance.CurrentScene = SceneMode.TitleScreenMode;
            Application.LoadLevel(SceneMode.TitleScreenMode.ToString());
        }
    }

    private static System.Collections.IEnumerator LoadLevelAsync(string scene) {
        AsyncOperation async = Application.LoadLevelAsync(scene);
        yield return async;
    }

    /// <summary>
    /// Builds launch data for a level id from the config's level data and passes it to the other
    /// overload.
    /// </summary>
    public static void SwitchToLevel(string levelId) {
        SlingoKingdom.InitData initData = new SlingoKingdom.InitData();
        initData.LevelId = levelId;
        initData.LevelData = ConfigManager.Instance.Config.getLevelDataById(levelId);
        SwitchToLevel(initData);
    }

    /// <summary>
    /// Stores the launch data in SlingoKingdom.InitParams and the level id in DataManager before
    /// switching to ClassicMode.
    /// </summary>
    public static void SwitchToLevel(SlingoKingdom.InitData initParams) {
        SlingoKingdom.InitParams = initParams;
        DataManager.Instance.CurrentLevelId = initParams.LevelId;
        SwitchToScene(SceneMode.ClassicMode);
    }

    /// <summary>
    /// Turns an asset bundle download event into atlas or audio progress: finished bundles plus the
    /// share of the current one. Example: CompleteCount 2, TotalCount 4 and Progress 0.5 give 0.5 +
    /// 0.125 = 0.625, clamped to the range 0 to 1.
    /// </summary>
    private void OnUpdateDownloadAssetBundle(IEvent e) {
        UpdateDownloadEvent downloadEvent = e as UpdateDownloadEvent;

        float progress = Mathf.Clamp((float)downloadEvent.CompleteCount / downloadEvent.TotalCount + (float)downloadEvent.Progress / downloadEvent.TotalCount, 0f, 1f);

        bool progressUpdated = false;

        // The first event for an uncached asset switches to download mode and fades the icon in.
        // Cached loads keep the rotating messages.
        if (!downloadingMode && !downloadEvent.AssetCached) {
            downloadingMode = true;
            //downloading process
            DownloadIcon.FadeIn();
        }

        if (downloadEvent.AssetType == AssetBundleType.ATLAS) {
            // Sometimes we get a 0 progress halfway through the download
            if (progress > AtlasProgress) {
                AtlasProgress = progress;
                progressUpdated = true;
            }
        } else if (downloadEvent.AssetType == AssetBundleType.AUDIO) {
            // Sometimes we get a 0 progress halfway through the download
            if (progress > AudioProgress) {
                AudioProgress = progress;
                progressUpdated = true;
            }
        }

        // The label is refreshed only when the atlas or audio fraction has risen.
        if (progressUpdated) {
            if (downloadingMode) {
                UpdateDownloadProgressText();
            } else {
                UpdateProgress();
            }
        }
    }

    /// <summary>
    /// Starts at a random message. Random.value can reach 1, which gives an index equal to the
    /// array length, and GetNextLoadingMessage wraps that.
    /// </summary>
    private void InitLoadingMessages() {
        loadingMessageIncrement = 1;
        loadingMessageIndex = (int)(UnityEngine.Random.value * (float)loadingMessages.Length);
    }

    /// <summary>
    /// Recomputes InitProgress from the step count and shows the next message.
    /// </summary>
    private void UpdateProgress() {
        InitProgress = completedSteps/loadSteps;

        if (uiProgressText != null) {
            uiProgressText.text = GetNextLoadingMessage();
        }
    }

    /// <summary>
    /// Example: atlas 0.6 and audio 0.3 give 0.6*2/3 + 0.3*1/3 = 0.5, shown as "50%".
    /// </summary>
    private void UpdateDownloadProgressText() {
        if (uiProgressText != null) {
            uiProgressText.text = "Downloading Content... " + (Mathf.Clamp(AtlasProgress * ATLAS_DOWNLOAD_PROPORTIONAL_WEIGHT + AudioProgress * AUDIO_DOWNLOAD_PROPORTIONAL_WEIGHT, 0f, 1f)*100f).ToString("N0") + "%";
        }
    }

    /// <summary>
    /// Outside the editor, a download is needed when any atlas required by the scene has a URL that
    /// is not cached. In that case it checks connectivity, and when offline it shows a dialog and
    /// abandons to the title screen once the dialog closes. When online, or when everything is
    /// cached, it returns without downloading anything.
    /// </summary>
    private System.Collections.IEnumerator CheckForAssetBundles(SceneMode scene) {
        bool noBundles = false;
        if (!Application.isEditor) {
            List<AtlasData> atlasDataList = AtlasManager.instance.GetAtlasDataRequiredByScene(scene);
            for (int i = 0; i < atlasDataList.Count; i++) {
                AtlasData defaultAtlasData = atlasDataList[i];
                if (!string.IsNullOrEmpty(defaultAtlasData.url) && !AssetBundleManager.Instance.IsCached(defaultAtlasData.url)) {
                    noBundles = true;
                    break;
                }
            }
        }
        if (noBundles) {
            WifiAssetDownloadController.ConnectionState state = WifiAssetDownloadController.ConnectionState.DEFAULT;
            var checker = NetworkWrapper.Instance.ConnectionChecker;
            // Cleared before subscribing. The callback sets it, and the loop below polls it each
            // frame.
            internetChecked = false;
            checker.ConnectionCheckedEvent+=OnInternetConnectionChecked;
            checker.CheckInternetConnection();
            while (!internetChecked) {
                yield return null;
            }
            // The online state comes from the checker itself, not from the callback's argument.
            if (!NetworkWrapper.Instance.ConnectionChecker.IsCurrentlyOnline()) {
                state = WifiAssetDownloadController.ConnectionState.OFFLINE;
            }

            if (state != WifiAssetDownloadController.ConnectionState.DEFAULT) {
                GameObject go = PopupManager.Instance.RequestPushDialog(DialogType.WIFI_ASSET_DOWNLOAD);
                WifiAssetDownloadController popup = go.GetComponent<WifiAssetDownloadController>();
                popup.Configure(state);
                yield return null;
                while (PopupManager.Instance.PopupCount() > 0) {
                    yield return null;
                }
                InitializationFailed = true;
                ForceTitleScreen();
                yield break;
            }
        }
    }

    /// <summary>
    /// Set by OnInternetConnectionChecked, which also unsubscribes itself so a later check does not
    /// call it again.
    /// </summary>
    private bool internetChecked;
    private void OnInternetConnectionChecked(bool connected) {
        NetworkWrapper.Instance.ConnectionChecker.ConnectionCheckedEvent-=OnInternetConnectionChecked;
        internetChecked = true;
    }

    /// <summary>
    /// Moves on one message and wraps past the end: from the last entry, the next call returns the
    /// first.
    /// </summary>
    private string GetNextLoadingMessage() {
        loadingMessageIndex += loadingMessageIncrement;

        while (loadingMessageIndex >= loadingMessages.Length) {
            loadingMessageIndex -= loadingMessages.Length;
        }

        if (loadingMessageIndex < 0) {
            loadingMessageIndex = 0;
        }

        return loadingMessages[loadingMessageIndex];
    }

    /// <summary>
    /// An ERROR popup stops every coroutine started on this component, which halts StartWork and
    /// the stages it started here. A null popup counts as UNDEFINED and is ignored.
    /// </summary>
    private void OnPopupPushEvent(IEvent evt) {
        var popup = ((PopupPushEvent)evt).Popup;
        var popupType = popup != null ? popup.PopupType : DialogType.UNDEFINED;

        if (popupType == DialogType.ERROR) {
            StopAllCoroutines(); // abort initialization due to error
        }
    }
}
