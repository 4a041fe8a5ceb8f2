/*
 * Drives the pre-level dialog: it fills a row of powerup buttons from server config, falling back
 * to game config when anything in that path throws, shows the level title, next goal, star
 * progress and scenario icons, and starts the level or opens the heart store when Play is pressed.
 * Configure runs the setup and may then show a booster-update prefab, an extra-play tutorial step
 * on L4, and a chain of unlock moments. The unlock chain keeps a queue in powerupTypesToUnlock and
 * moves to the next entry only when the player clicks the highlighted icon. Stock reaches the
 * buttons asynchronously: ConfigurePowerupButtons subscribes OnInventoryUpdated and then requests
 * the inventory, and RemoveEventListeners unsubscribes it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using StringUtils = global::StringUtils;
using com.pellano.slingo.data;
using com.pellano.slingo;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.ui.popups;

public class LevelPopup : BaseLevelPopup {

    /// <summary>
    /// Ratio units per second added to the star bar in PlayStarAnimations; at 1, a two-star result
    /// (ratio 0.5) fills in about half a second.
    /// </summary>
    public float scoreBarFillSpeed = 1;
    /// <summary>
    /// Indexed 0 to 2 by HighlightStar, so it needs at least three entries.
    /// </summary>
    public PopupStarController[] starControllersArray;
    public delegate void PlayClickedDelegate(LevelData ld);
    public event LevelPopup.PlayClickedDelegate PlayClickedEvent;
    public UILabel titleLabel;
    public UILabel subTitleLabel;
    public UIButton playButton;
    /// <summary>
    /// Spacing and width are in local units and only feed the centring maths in SetupScenarioIcons.
    /// </summary>
    public int IconSpacing = 50;
    public int IconWidth = 190;
    /// <summary>
    /// These four strings are matched as substrings of the IconCentre child names to pick which
    /// scenario icons show.
    /// </summary>
    public string FiveByFiveString = "5x5";
    public string SevenBySevenString = "7x7";
    public string VoidCellString = "Void";
    public string PestString = "Pest";
    public SpriteLoader blockerSprite;

    /// <summary>
    /// Hidden in Awake and shown by UnlockPowerup; while it is active, a powerup click is treated
    /// as accepting the unlock rather than equipping or buying.
    /// </summary>
    public BoosterUnlockedController PowerupUnlockMoment;

    public Transform IconCentre;

    public const string updatedPowerupTutorialPrefab = "Prefabs/Popups/BoosterUpdate";

    /// <summary>
    /// Set by the L4 tutorial branch in Configure and cleared by the first powerup click, which
    /// routes that click to the tutorial handling.
    /// </summary>
    bool pupExtraSpinsTutorialEnabled = false;

    public List<PrefabInstantiator> PowerupInstantiators;
    /// <summary>
    /// One entry per PowerupInstantiators element, in the same order; rebuilt by each
    /// ConfigurePowerupButtons call.
    /// </summary>
    private List<PowerupIconMap> PowerupButtons;
    /// <summary>
    /// Queue of powerups still to present; the front entry is removed before it is shown.
    /// </summary>
    private List<PowerupType> powerupTypesToUnlock;

    /// <summary>
    /// Kept so OnHeartStorePurchase can unsubscribe from the popup that raised it.
    /// </summary>
    private StoreHeartRefillPopup heartStorePopup;

    void Awake() {
        base.Awake();
        
        if (PowerupUnlockMoment != null) {
            // Starts hidden so the unlock moment appears only when UnlockPowerup turns it on.
            PowerupUnlockMoment.gameObject.SetActive(false);
        }
    }

    void Start() {
        FetchPanels();

        // Clears the stored leaderboard until OnLeaderBoardData supplies this level's data.
        DataManager.Instance.SetLevelOriginalLeaderboard(null);
    }

    override protected void AddEventListeners() {
        base.AddEventListeners();

        EventDelegate.Add(playButton.onClick, OnPlayButtonClick);
    }

    override protected void RemoveEventListeners() {
        base.RemoveEventListeners();

        EventDelegate.Remove(playButton.onClick, OnPlayButtonClick);

        // Pairs with the AddListener at the end of ConfigurePowerupButtons.
        EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdated);
    }

    /// <summary>
    /// Toggles Play, Close and every powerup button together; used to freeze the dialog during
    /// overlays and tutorials.
    /// </summary>
    public void EnableDialogButtons(bool enable) {
        playButton.isEnabled = enable;
        closeButton.isEnabled = enable;

        foreach (PrefabInstantiator pupInst in PowerupInstantiators) {
            var button = pupInst.Instance.GetComponent<UIButton>();

            // Instances without a UIButton are skipped; the component is tested with Unity's null
            // check.
            if (button) {
                button.isEnabled = enable;
            }
        }
    }

    /// <summary>
    /// Freezes the dialog, shows the booster-update prefab under this popup, and only after it is
    /// dismissed runs the unlock chain and re-enables the buttons.
    /// </summary>
    public void ShowWeMadeSomeChangesToTheLevelPopupDialog() {
        EnableDialogButtons(false);

        var prefab = Resources.Load(updatedPowerupTutorialPrefab);
        var instance = GameObject.Instantiate(prefab) as GameObject;

        instance.transform.parent = gameObject.transform;

        var controller = instance.GetComponent<BoosterUpdatePopup>();

        controller.OnDismissed = () => {
            DisplayUnlockMomentIfRequired();
            EnableDialogButtons(true);
        };

        controller.AnimatorObject.Play("PUPUpdateStep1");
    }

    void OnPlayButtonClick() {
        AudioManager.instance.Play("GSKPlayConfirm");

        Player player = DataManager.Instance.GetCurrentPlayer();

        // Stores the equipped powerups before the hearts check, so the choice is kept even when
        // the heart store opens instead.
        player.SetPowerupsEquipped(GetEquippedPowerupTypes());

        // Play goes ahead with at least one heart, or with none while the hearts happy hour
        // promotion runs.
        if (player.Hearts > 0 || PromotionModule.IsPromotionActive(PromotionType.HEARTS_HAPPY_HOUR)) {
            List<PowerupType> powerupTypes = GetEquippedPowerupTypes();

            // An equipped fireworks box is also queued as a purchase item on the player.
            if (powerupTypes.Contains(PowerupType.PUP_FIREWORKS_BOX))
                player.AddItemToPurchase(GetFireworksBoxPurchaseItem());

            player.SetPowerupsEquipped(powerupTypes);

            // Extra play equips a ball pack list holding 4; otherwise the list is emptied so no
            // earlier pack carries over.
            if (powerupTypes.Contains(PowerupType.PUP_EXTRA_PLAY))
                player.SetBallPacksEquipped(new List<int> { 4 });
            else
                player.SetBallPacksEquipped(new List<int>());

            // The level loads after the half-second wait in GoToLevel.
            StartCoroutine(GoToLevel());
        } else {
            // Push up the store popup instead of switching to play the level if there are not enough hearts
            GameObject go = PopupManager.Instance.RequestPushDialog(DialogType.HEART_STORE);
            // If the pushed dialog lacks a StoreHeartRefillPopup, the not-online dialog is pushed
            // instead.
            heartStorePopup = go.GetComponent<StoreHeartRefillPopup>();
            if (heartStorePopup != null) {
                var store = PurchaseManager.instance.GetStoreById("heart_store_default");

                heartStorePopup.SetPurchaseItems(store.GetItems());
                // The handler removes itself on the first purchase.
                heartStorePopup.PurchaseCompleteEvent += OnHeartStorePurchase;
            } else {
                PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
            }
        }
    }

    private PurchaseItem GetFireworksBoxPurchaseItem() {
        var store = PurchaseManager.instance.GetStoreById("power_up_store_mobile_map");
        var items = store.GetItems();
        // Matches the item whose description equals the enum name of the fireworks box.
        var item = items.First(purchaseItem => purchaseItem.description == PowerupType.PUP_FIREWORKS_BOX.ToString());

        if (item == null) {
            throw new System.NullReferenceException("Store must contain a PUP_FIREWORKS_BOX item");
        }

        return item;
    }

    private void OnHeartStorePurchase() {
        heartStorePopup.PurchaseCompleteEvent -= OnHeartStorePurchase;
    }

    /// <summary>
    /// Builds the list from the buttons' Equipped flags, in button order; empty when none is
    /// equipped.
    /// </summary>
    private List<PowerupType> GetEquippedPowerupTypes() {
        List<PowerupType> powerupTypes = new List<PowerupType>();

        foreach (PowerupIconMap powerupIcon in PowerupButtons) {
            if(powerupIcon.Equipped)
                powerupTypes.Add(powerupIcon.PowerupType);
        }

        return powerupTypes;
    }

    IEnumerator GoToLevel() {
        yield return new WaitForSeconds(0.5f);

        LoadingManager.SwitchToLevel(levelData.levelId);
    }

    public override void OnClose() {
        base.OnClose();

        // Removes the click handler before the fade so Play can't fire while the dialog closes.
        EventDelegate.Remove(playButton.onClick, OnPlayButtonClick);
        
        StartCoroutine(DismissAndQuit());
    }

    override protected void Configure() {
        DataManager dataManager = DataManager.Instance;

        if (Application.isPlaying) {
            ConfigurePowerupButtons();

            // With no level data, only the powerup buttons get set up before base.Configure runs.
            if (levelData == null) return;

            titleLabel.text = levelData.title == null ? "No title in config file." : levelData.title;

            ServerLevelData serverLevelData = dataManager.GetCurrentPlayer().GetLevelDataViaId(levelData.levelId);

            int currentStars = 0;
            // A level with no server record counts as zero stars.
            if (serverLevelData != null) {
                currentStars = serverLevelData.maxStars;
            }

            if (levelData != null) {
                // Below three stars the subtitle shows the score of the next star; with maxStars 1
                // it reads Stars[1]. Those objectives must be PointsObjectiveData, or the cast
                // throws.
                if (currentStars < 3) {
                    int currentGoal = ((PointsObjectiveData)levelData.Stars[currentStars].Objective).Score;
                    subTitleLabel.text = string.Format(Localization.Get("level_start_dialog_subtitle"), currentGoal);
                } else {
                    subTitleLabel.text = levelData.subTitle;
                }
            }
        }
        base.Configure();
     
        DrareVanManager.Instance.UiEvent("level_signin_open");

        if(Application.isPlaying) {
            EnableLeaderboard(true);
            StartCoroutine(PlayStarAnimations());
            SetupScenarioIcons();
        }

        Player currentPlayer = dataManager.GetCurrentPlayer();

        bool dialogShownYet = false;

        if (currentPlayer != null) {
            // Levels below index 5 count as the simplified map, where the booster-update popup is
            // skipped but the stat is still set.
            bool isMapSimplificationOn = (dataManager.GetLevelIdAsInt(currentPlayer.MaximumLevelIdReached) < 5);

            // The tweak flag defaults to true while the player hasn't yet seen the new powerup
            // dialog tutorials.
            bool isEnabled = TelmeVan.Development.MCM.Tweaks.GetBool("showNewPup", !currentPlayer.HasNewPowerUpDialogTutorialsShownInGame);

            if (isEnabled) {
                if (!isMapSimplificationOn) {
                    ShowWeMadeSomeChangesToTheLevelPopupDialog();
                    dialogShownYet = true;
                }
                // Records that the notice was handled, whether or not the popup was shown.
                currentPlayer.SetStat("pup.npd.game", "1");
            }
        }

        // On L4 with the tutorial unfinished, every dialog button is disabled except the extra
        // play button, which is unlocked and pointed at; OnPowerupIconClicked finishes this step.
        if (TutorialManager.Instance.TutorialComplete == false && levelId == "L4") {
            PowerupIconMap pupExtraButton = PowerupButtons.Find(v => v.PowerupType == PowerupType.PUP_EXTRA_PLAY);
            if (pupExtraButton != null) {
                UIButton button = pupExtraButton.GetComponent<UIButton>();
                if (button != null) {
                    EnableDialogButtons(false);
                    pupExtraSpinsTutorialEnabled = true;
                    button.isEnabled = true;
                    // unlock pup extra spins before user clicks it
                    pupExtraButton.Lock(false);
                    pupExtraButton.PointerActive = true;
                    TutorialManager.Instance.PlayNextTutorial();
                }
            }
        }

        if (Application.isPlaying) {
            // Runs the unlock chain right away; if the booster-update popup opened above, its
            // dismissal runs the chain again.
            DisplayUnlockMomentIfRequired();
        }
    }

    /// <summary>
    /// Rebuilds the unlock queue, then presents its first entry.
    /// </summary>
    void DisplayUnlockMomentIfRequired() {
        DeterminePowerupTypesToUnlock();
        UnlockPowerupLoop();
    }

    void DeterminePowerupTypesToUnlock() {
        DataManager dataManager = DataManager.Instance;
        Player player = dataManager.GetCurrentPlayer();
        powerupTypesToUnlock = new List<PowerupType>();

        ServerLevelData levelData = player.GetLevelDataViaId(levelId);

        // Unlocks are only presented on a level that has never been played, meaning no server
        // record or a play count of zero.
        if (levelData == null || levelData.playCount == 0) {

            string previousLevelId = dataManager.GetPreviousLevelId(levelId);

            Dictionary<PowerupType, PowerupData> powerups = dataManager.GetSlingoConfig().Powerups;
            foreach (PowerupData powerupData in powerups.Values) {
                // Fireworks boxes and extra play are never presented here; other powerups qualify
                // when their unlock level is the level just before this one and a button shows
                // them.
                if (powerupData.Type != PowerupType.PUP_FIREWORKS_BOX && powerupData.Type != PowerupType.PUP_FIREWORKS_BOX_PREMIUM && powerupData.Type != PowerupType.PUP_EXTRA_PLAY) {
                    PowerupIconMap icon = PowerupButtons.Find(x => x.PowerupType == powerupData.Type);

                    if (powerupData.UnlockLevel == previousLevelId && icon != null) {
                        powerupTypesToUnlock.Add(powerupData.Type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each pass removes the front entry and presents it; UnlockPowerup either waits for a click or
    /// calls DoneUnlockPowerup, which comes back here, so the queue drains one item at a time.
    /// </summary>
    void UnlockPowerupLoop() {
        if (powerupTypesToUnlock.Count > 0) {
            var type = powerupTypesToUnlock[0];
            powerupTypesToUnlock.RemoveAt(0);
            UnlockPowerup(type);
        } else {
            DoneUnlockPowerupLoop();
        }
    }

    void UnlockPowerup(PowerupType pupType) {
        PowerupIconMap icon = PowerupButtons.Find(x => x.PowerupType == pupType);

        // The moment is shown only for a button with zero stock; otherwise the chain moves on at
        // once.
        if (icon != null && icon.Stock == 0) {

            // The indexer throws if the config lacks this type; the null check only covers a null
            // entry.
            PowerupData data = DataManager.Instance.GetSlingoConfig().Powerups[pupType];

            if (data != null) {
                EnableDialogButtons(false);
                PowerupUnlockMoment.gameObject.SetActive(true);
                PowerupUnlockMoment.Configure(data);

                // Unlocks, shows and points at the icon so the next click on it takes the unlock
                // branch in OnPowerupIconClicked.
                icon.Lock(false);
                icon.gameObject.SetActive(true);
                icon.PointerActive = true;
                UIButton button = icon.GetComponent<UIButton>();
                button.isEnabled = true;

                StartCoroutine(PlayUnlockAudio());
            } else {
                DoneUnlockPowerup();
            }
        } else {
            DoneUnlockPowerup();
        }
    }

    /// <summary>
    /// Plays the unlock cue, then the second cue 2.1 seconds later; it doesn't gate the chain.
    /// </summary>
    IEnumerator PlayUnlockAudio() {
        AudioManager.instance.Play("GSKPwrupSimplifiedFTUEUnlock");
        yield return new WaitForSeconds(2.1f);
        AudioManager.instance.Play("GSKPwrupRemoveFromSlot");
    }

    void DoneUnlockPowerup() {
        UnlockPowerupLoop();
    }

    void DoneUnlockPowerupLoop() {

    }

    /// <summary>
    /// True only when a server record exists with a play count above zero.
    /// </summary>
    private bool hasLevelBeenPlayed(string levelId) {
        bool hasBeenPlayed = false;

        Player player = DataManager.Instance.GetCurrentPlayer();
        ServerLevelData levelData = player.GetLevelDataViaId(levelId);

        if (levelData != null && levelData.playCount > 0) {
            hasBeenPlayed = true;
        }

        return hasBeenPlayed;
    }

    private void ConfigurePowerupButtons() {
        PowerupButtons = new List<PowerupIconMap>();

        // Initialize powerup buttons with no type
        foreach (var pupInst in PowerupInstantiators) {
            var pupGo = pupInst.GetComponentOfInstance<PowerupIconMap>();
            pupGo.Initialize(null);
            PowerupButtons.Add(pupGo);
        }

        DataManager dm = DataManager.Instance;
        ServerConfig serverConfig = dm.serverConfig;
        SlingoConfig slingoConfig = dm.GetSlingoConfig();
        Dictionary<PowerupType, PowerupData> powerups = slingoConfig.Powerups;

        try {
            // The config value is a JSON object whose "data" array lists powerup type names in
            // button order; names past the last button are ignored.
            var serverConfigIds = serverConfig[ServerConfig.POWERUPS_LEVEL_SELECT];
            var outer = Facebook.MiniJSON.Json.Deserialize(serverConfigIds) as Dictionary<string, object>;
            var inner = outer["data"] as List<object>;
            // Index of the last unlocked level
            int maximumLevelIndexUnlocked = dm.GetLastUnlockedLevelIndex();

            for (int i = 0; i < inner.Count; i++) {

                if (i < PowerupButtons.Count) {
                    // A name missing from PowerupType throws, which sends the whole setup to the
                    // fallback below.
                    if (!Enum.IsDefined(typeof(PowerupType), (string)inner[i])) {
                        string errStr = "<color=red>Error in server config: " + (string)inner[i] + "is not a power up type</color>";
                        throw new Exception(errStr);
                    }

                    PowerupIconMap button = PowerupButtons[i];

                    PowerupType pupType = EnumUtils.FindByName<PowerupType>((string)inner[i]);

                    // Apart from the premium fireworks box, buttons start with zero stock and a
                    // limit of -1; the real stock comes later from OnInventoryUpdated.
                    int stock = 0;
                    int limit = -1;
                    if (pupType == PowerupType.PUP_FIREWORKS_BOX_PREMIUM) {
                        Player player = DataManager.Instance.GetCurrentPlayer();
                        // When online with the daily fireworks unclaimed, the premium button
                        // becomes a regular fireworks box holding the box count with a limit of 1;
                        // otherwise it shows a stock of 5.
                        if (NetworkWrapper.Instance.IsOnline && player.AreDailyFireworksUnclaimed()) {
                            stock = FireworksBox.GetFireworksInBox();
                            pupType = PowerupType.PUP_FIREWORKS_BOX;
                            limit = 1;
                        } else {
                            stock = 5;
                        }
                    }

                    button.Initialize(pupType, stock, limit);

                    PurchaseItem pi = PurchaseManager.instance.GetItemByDescription(pupType.ToString(), "power_up_store_mobile_map");

                    // A type with no matching item in the map powerup store throws, which also
                    // triggers the fallback.
                    if (pi == null) {
                        throw new System.NullReferenceException(string.Format("No purchase item found with type {0}", pupType));
                    }

                    if (pi.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString())
                        button.Premium = true;

                    // Unlock powerups if they should be unlocked
                    if (powerups.ContainsKey(pupType)) {
                        PowerupData powerupData = powerups[pupType];

                        int powerupIndex = dm.GetLevelIndexById(powerupData.UnlockLevel);
                        // A powerup counts as unlocked when its unlock level is strictly before
                        // the last unlocked level and is a known level; for example, unlock index
                        // 5 with last unlocked index 8 passes.
                        bool isPowerupUnlocked = (powerupIndex < maximumLevelIndexUnlocked) && (powerupIndex != -1);

                        Player currentPlayer = DataManager.Instance.GetCurrentPlayer();

                        bool previouslyUnlocked = false;

                        string unlockedPUPsString = currentPlayer.GetStat("pup.intro.unlocks");

                        if (unlockedPUPsString != null) {
                            // The stat holds comma-separated type ids, such as "3, 7", which parse
                            // to the list 3 and 7.
                            List<int> unlockedPUPsIndex = unlockedPUPsString.Split(',').Select(p => Convert.ToInt32(p.Trim())).ToList();

                            previouslyUnlocked = unlockedPUPsIndex.Contains(powerupData.TypeId);
                        }

                        if (isPowerupUnlocked) {
                            int playerLevelIndex = dm.GetLevelIndexById(currentPlayer.CurrentLevelId);

                            // An unlocked powerup is locked again while the player sits at or
                            // before its unlock level and the level after it hasn't been played,
                            // so the unlock moment can present it; ids already in the stat stay
                            // unlocked.
                            if (playerLevelIndex <= powerupIndex) {
                                var nextLevelId = dm.GetNextLevelId(powerupData.UnlockLevel);

                                if (!hasLevelBeenPlayed(nextLevelId)) {

                                    // Fireworks box and premium fireworsk box are different PUPs that are actually as perspective will percieved the same one, we need
                                    // a more "comprehensive" solution to this type of problems, I will make the Fireworks box not lock only to keep it simple.
                                    switch (pupType) {
                                        case PowerupType.PUP_FIREWORKS_BOX:
                                        case PowerupType.PUP_FIREWORKS_BOX_PREMIUM:
                                            // This continue applies to the for loop, so a
                                            // fireworks box button skips the lock and goes on to
                                            // the next entry.
                                            continue;
                                    }

                                    if (!previouslyUnlocked) {
                                        button.Lock(true);
                                    }
                                }
                            }
                        } else {
                            button.Lock(true);
                        }
                    }
                }
            }
        }
        catch (Exception e) {
            // Fallback: every button is set from the game config's SelectDialogPowerups list with
            // zero stock and a limit of -1; if that list is shorter than the buttons, the
            // exception leaves this method.
            for (int i = 0; i < PowerupButtons.Count; i++) {
                if (i >= slingoConfig.SelectDialogPowerups.Count) {
                    throw new Exception("The number of powerups is more than what is defined in game config!!!");
                }

                PowerupButtons[i].Initialize(slingoConfig.SelectDialogPowerups[i], 0, -1);
            }
        }

        // Featured powerups
        string[] featuredPowerups = new string[] { };

        if (serverConfig.ContainsKey("powerups.mobile.featured")) {
            string option = serverConfig["powerups.mobile.featured"];
            // A value such as "A, B" splits and trims to A and B; each button is marked featured
            // when its type name matches one exactly.
            featuredPowerups = option.Split(',');

            for (int i = 0; i < featuredPowerups.Length; ++i) {
                featuredPowerups[i] = featuredPowerups[i].Trim();
            }
        }

        foreach (PowerupIconMap powerup in PowerupButtons) {
            bool isFeatured = Array.Find(featuredPowerups, (string s) => { return s == powerup.PowerupType.ToString(); }) != null;

            powerup.SetFeatured(isFeatured);
        }
        // end featured powerups

        foreach (PowerupIconMap powerupIcon in PowerupButtons) {
            powerupIcon.ClickEvent += OnPowerupIconClicked;
        }

        // Subscribes before requesting, so the inventory reply sets the button stocks.
        EventDispatcher.AddListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdated);
        EventDispatcher.TriggerEvent(new RequestInventoryLocalEvent());
    }

    void OnPowerupIconClicked(PowerupIcon powerupIcon) {
        PowerupIconMap powerupIconMap = (PowerupIconMap)powerupIcon;

        // The first click after the L4 setup: it grants one extra play when the stock is empty,
        // makes sure the button is equipped, disables it again, advances the tutorial and
        // re-enables only the Play button.
        if (pupExtraSpinsTutorialEnabled) {
            if (powerupIcon.Stock == 0) {
                Dictionary<PowerupType, int> newInventory;
                newInventory = new Dictionary<PowerupType, int>();
                newInventory.Add(PowerupType.PUP_EXTRA_PLAY, 1);
                EventDispatcher.TriggerEvent(new AddTutorialInventoryLocalEvent(newInventory));
            }

            if(!powerupIconMap.Equipped) {
                powerupIconMap.ToggleEquipped();
            }

            // re-lock the pup extra spins
            PowerupIconMap pupExtraButton = PowerupButtons.Find(v => v.PowerupType == PowerupType.PUP_EXTRA_PLAY);
            if (pupExtraButton != null) {
                UIButton button = pupExtraButton.GetComponent<UIButton>();
                if (button != null) {
                    button.isEnabled = false;
                    pupExtraButton.PointerActive = false;
                }
            }
            TutorialManager.Instance.PlayNextTutorial();
            playButton.isEnabled = true;
            pupExtraSpinsTutorialEnabled = false;
            RecordMapPupUnlocked(powerupIconMap.PowerupType);
        }
        // Check if this is a new powerup unlock
        else if (PowerupUnlockMoment.gameObject.activeSelf) {
            UIButton button = powerupIcon.GetComponent<UIButton>();
            button.isEnabled = true;

            EnableDialogButtons(true);
            powerupIconMap.PointerActive = false;
            PowerupUnlockMoment.gameObject.SetActive(false);

            if (powerupIcon.Stock == 0) {
                Dictionary<PowerupType, int> newInventory;
                newInventory = new Dictionary<PowerupType, int>();
                newInventory.Add(powerupIconMap.PowerupType, 1);
                EventDispatcher.TriggerEvent(new AddTutorialInventoryLocalEvent(newInventory));
            }
            RecordMapPupUnlocked(powerupIconMap.PowerupType);
            DoneUnlockPowerup();
        }
        else if (powerupIcon.Stock > 0) {
            powerupIconMap.ToggleEquipped();
        } else {
            var data = new PowerupPurchasePopupData(powerupIcon.PowerupType, "power_up_store_mobile_map");

            EventDispatcher.TriggerEvent(new CreatePopupEvent(DialogType.POWERUP_PURCHASING, data));
        }
    }

    /// <summary>
    /// Adds this powerup's type id to the comma-separated stat without duplicating it; "3,7" plus
    /// id 9 becomes "3,7,9", and an empty stat becomes just "9".
    /// </summary>
    void RecordMapPupUnlocked(PowerupType pupType) {
        DataManager dataManager = DataManager.Instance;
        Player player = dataManager.GetCurrentPlayer();

        PowerupData powerupData = dataManager.GetSlingoConfig().Powerups[pupType];

        var unlockedPUPsString = player.GetStat("pup.intro.unlocks");

        if (unlockedPUPsString != null) {
            List<int> unlockedPUPs = unlockedPUPsString.Split(',').Select(p => Convert.ToInt32(p.Trim())).ToList();

            if (!unlockedPUPs.Contains(powerupData.TypeId)) {
                unlockedPUPs.Add(powerupData.TypeId);
            }

            player.SetStat("pup.intro.unlocks", String.Join(",", unlockedPUPs.Select(p => p.ToString()).ToArray()));
        } else {
            player.SetStat("pup.intro.unlocks", powerupData.TypeId.ToString());
        }
    }

    void OnInventoryUpdated(IEvent evt) {
        InventoryUpdatedLocalEvent inventoryUpdatedEvent = (InventoryUpdatedLocalEvent)evt;

        var fakeQaManager = DataManager.Instance;

        if (fakeQaManager.PowerupsPurchased == null) {
            fakeQaManager.PowerupsPurchased = new Dictionary<PowerupType, int>();
        }

        foreach (PowerupIconMap powerupIcon in PowerupButtons) {
            // The event's stock map must hold every button's type, or the indexer throws.
            var stock = inventoryUpdatedEvent.PowerupStock[powerupIcon.PowerupType];
            
            // A rise in stock is stored as the purchased count for that type, replacing any
            // earlier value; a stock going from 2 to 5 stores 3.
            if (stock > powerupIcon.Stock) {
                fakeQaManager.PowerupsPurchased[powerupIcon.PowerupType] = stock - powerupIcon.Stock;
            }
            powerupIcon.Stock = inventoryUpdatedEvent.PowerupStock[powerupIcon.PowerupType];
        }
    }

    override protected void OnLeaderBoardData(List<object> data) {
        Debug.Log("[LEVELPOPUP]::OnLeaderBoardData");
        base.OnLeaderBoardData(data);

        // Saves the leaderboard that the base class has just stored in leaderboardData.
        DataManager.Instance.SetLevelOriginalLeaderboard(leaderboardData);
    }

    private void SetupScenarioIcons() {
        var activeGo = new List<GameObject>();
        // A 5-column matrix picks the 5x5 icon; any other width picks 7x7.
        string scenarioSize = levelData.matrix.numCols == 5 ? FiveByFiveString : SevenBySevenString;
        string blocker = "";
        if (levelData.matrix.CellBlockers.Count > 0) {
            // Only the first cell blocker's item type sets the blocker sprite state.
            blocker = levelData.matrix.CellBlockers[0].Item.ItemType.ToString();
        }
        string voidCell = levelData.matrix.VoidCells.Count > 0 ? VoidCellString : string.Empty;
        string pest = levelData.NumDevilkinPests > 0 ? PestString : string.Empty;

        var childCount = IconCentre.transform.childCount;
        for (int i = 0; i < childCount; i++) {
            var child = IconCentre.transform.GetChild(i);

            // A child name is tested against the size, void and pest strings first, then Blocker,
            // then Bounce; a child matching none of them is hidden.
            if (child.gameObject.name.Contains(scenarioSize) || (voidCell != string.Empty && child.gameObject.name.Contains(voidCell)) || (pest != string.Empty && child.gameObject.name.Contains(pest))) {
                activeGo.Add(child.gameObject);
                child.gameObject.SetActive(true);
            }
            else if (blocker != string.Empty && child.gameObject.name.Contains("Blocker")) {
                // Add blocker
                if (blockerSprite != null) {
                    SpriteLoader blockerCopy = Instantiate(blockerSprite) as SpriteLoader;
                    blockerCopy.OnChangeState(blocker);
                    blockerCopy.transform.parent = child;
                    blockerCopy.transform.localPosition = Vector3.zero;
                    blockerCopy.transform.localScale = Vector3.one;
                }
                activeGo.Add(child.gameObject);
                child.gameObject.SetActive(true);
            }
            else if (child.gameObject.name.Contains("Bounce")) {
                // The Bounce icon shows when any pattern id contains "bounce".
                foreach (var pattern in levelData.matrix.patternSet.getPatterns()) {
                    if (pattern.patternData.patternId.Contains("bounce")) {
                        activeGo.Add(child.gameObject);
                        child.gameObject.SetActive(true);
                        break;
                    }
                }
            } else {
                child.gameObject.SetActive(false);
            }
        }

        // Centres the shown icons around their current positions: three icons at width 190 and
        // spacing 50 span 670, so the offsets are -240, 0 and 240.
        int width = (activeGo.Count * IconWidth) + ((activeGo.Count - 1) * IconSpacing);
        float xOffset = -width / 2f + IconWidth / 2f;
        foreach (GameObject icon in activeGo) {
            var pos = icon.transform.localPosition;
            pos.x = pos.x + xOffset;
            icon.transform.localPosition = pos;
            xOffset = xOffset + IconWidth + IconSpacing;
        }
    }

    IEnumerator PlayStarAnimations() {
        // Does nothing without a previous level result.
        if (levelResult == null) yield break;

        float scoreBarRatio = ComputeScoreRatio(); 

        float currentRatio = 0;
        // Steps the ratio each frame until it reaches the target, lighting star 0 above 0, star 1
        // from 0.5 and star 2 at 1; a target of 0 runs no frames.
        while (currentRatio < scoreBarRatio) {
            currentRatio = Mathf.Clamp(currentRatio + scoreBarFillSpeed * Time.deltaTime, 0, scoreBarRatio);

            if (currentRatio >= 1) {
                HighlightStar(2);
            }

            if (currentRatio >= 0.5f) {
                HighlightStar(1);
            }

            if (currentRatio > 0) {
                HighlightStar(0);
            }

            yield return 0;
        }
    }

    IEnumerator DismissAndQuit() {

        // Tells this object and its children that sign-in was cancelled, with no receiver needed,
        // before fading out.
        BroadcastMessage("OnCancelledSignIn", SendMessageOptions.DontRequireReceiver);

        yield return StartCoroutine(Fade(1, 0));

        // When the static instance checked here is null, the popup reports it has finished;
        // otherwise the game returns to the last played map scene.
        if (SlingoKingdom.instance == null) {
            DispatchFinishedEvent();
        } else {
            LoadingManager.SwitchToScene(LoadingManager.GetLastPlayedMapScene());
        }
    }

    void HighlightStar(int index) {
        starControllersArray[index].PlayStarAnimation();
    }

    /// <summary>
    /// Maps best stars to the bar target: 1 gives 0.1, which lights only the first star, 2 gives
    /// 0.5 and 3 gives 1; any other value gives 0.
    /// </summary>
    float ComputeScoreRatio() {
        switch (levelResult.maxStars) {
            case 1:
                return 0.1f;
            case 2:
                return 0.5f;
            case 3:
                return 1;
            default:
                return 0;
        }
    }

    override protected IEnumerator FadeIn() {
        yield return StartCoroutine(Fade(0, 1));

        // Calls OnFadeInComplete only after the fade from 0 to 1 ends.
        OnFadeInComplete();
    }

    public override void OnFocusGained() {
        base.OnFocusGained();

        playButton.isEnabled = true;
        closeButton.isEnabled = true;

        // The button list is null until ConfigurePowerupButtons has run.
        if (PowerupButtons != null) {
            PowerupButtons.ForEach(powerupIcon => {
                powerupIcon.Disabled = false;
            });
        }

        if (leaderboardController != null) {
            leaderboardController.EnableFacebookConnectButton(true);
        }
    }

    /// <summary>
    /// Mirrors OnFocusGained so no button reacts while another dialog has focus.
    /// </summary>
    public override void OnFocusLost() {
        base.OnFocusLost();

        playButton.isEnabled = false;
        closeButton.isEnabled = false;

        if (PowerupButtons != null) {
            PowerupButtons.ForEach(powerupIcon => {
                powerupIcon.Disabled = true;
            });
        }

        if (leaderboardController != null) {
            leaderboardController.EnableFacebookConnectButton(false);
        }
    }
}
