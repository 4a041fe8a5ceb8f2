/*
 * Pre-game dialog for a running challenge: it shows the leader, the prize, a countdown to the
 * challenge's end and a row of power-up icons the player can equip before starting. Icon order,
 * locking and stock come from server config. When any step of that fails, the icons fall back to
 * the game config list, and their stock then follows local inventory events. Tick events refresh
 * the countdown and close the dialog at zero, and going offline also closes it. Tapping the action
 * button records the equipped power-ups and ball packs on the player and, after half a second,
 * loads the challenge level.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.challenge;
using com.pellano.slingo;
using com.pellano.slingo.data;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using Facebook.MiniJSON;

public class CharStartDialogController : CharBaseDialog
{
    /// <summary>
    /// Filled by UpdateCountdownTimer with zero-padded strings of at least two digits, as are the
    /// minute and second labels.
    /// </summary>
    public UILabel hoursLabel;
    public UILabel minutesLabel;
    public UILabel secondsLabel;
    /// <summary>
    /// One instantiator per icon slot; their order is the slot order that ConfigurePowerupButtons
    /// uses.
    /// </summary>
    public List<PrefabInstantiator> PowerupInstantiators;
    /// <summary>
    /// Rebuilt from the instantiators on every ConfigurePowerupButtons call. It is null until the
    /// first call, which OnFocusGained and OnFocusLost guard against.
    /// </summary>
    List<PowerupIconMap> PowerupButtons;
    
    void Start()
    {
        FetchPanels();

        DataManager dataMan = DataManager.Instance;
        dataMan.SetLevelOriginalLeaderboard(null);

        titleLabel.text = String.Format(Localization.Get("char_start_dialog_title"));
        subTitleLabel.text = String.Format(Localization.Get("char_start_dialog_subtitle"));

        actionButtonLabel.text = String.Format(Localization.Get("char_start_button_label"));

        // Runs here and again inside Configure while playing; the remove-then-add subscriptions
        // inside keep that from doubling handlers.
        ConfigurePowerupButtons();

        ChallengeManager manager = dataMan.ChallengeManager;
        if (manager != null) {
            // The timer is set at once from the manager's remaining time, so it shows before the
            // first tick arrives.
            UpdateCountdownTimer(dataMan.ChallengeManager.GetRunningChallengeRemainingTimeSecs());
        }

        Configure();
    }
    
    protected override void AddEventListeners()
    {
        base.AddEventListeners();
        // Tick events drive the countdown, and connection changes close the dialog when the device
        // goes offline.
        EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TICK, new Callback(OnCharsChallengeTick));
        EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, new Callback(OnInternetConnectionChanged));
    }
    
    protected override void RemoveEventListeners()
    {
        base.RemoveEventListeners();
        EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TICK, new Callback(OnCharsChallengeTick));
        EventDispatcher.RemoveListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, new Callback(OnInternetConnectionChanged));
        // The inventory listener is added in ConfigurePowerupButtons rather than in
        // AddEventListeners, but it is removed here with the others.
        EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, new Callback(OnInventoryUpdated));
    }
    
    /// <summary>
    /// Shows only the leader and prize sections; the runner-up and player sections are left as they
    /// are.
    /// </summary>
    public void SetChallenge(Challenge newChallenge)
    {
        List<CharBaseDialogComponent> components = new List<CharBaseDialogComponent>();
        components.Add(CharBaseDialogComponent.LEADER);
        components.Add(CharBaseDialogComponent.PRIZE);
        base.SetChallenge(newChallenge, components);
    }
    
    void OnCharsChallengeTick(IEvent e)
    {
        CharsChallengeTickEvent evt = e as CharsChallengeTickEvent;
        UpdateCountdownTimer(evt.secondsRemaining);
        // Only exactly zero closes the dialog, and by then the timer already reads 00, 00, 00.
        if (evt.secondsRemaining == 0)
        {
            OnClose();
        }
    }
    
    /// <summary>
    /// Splits seconds into hours, minutes and seconds and pads each value below 10 with a leading
    /// zero. For example, 3725 gives 1 hour with 125 left, then 2 minutes with 5 left, shown as 01,
    /// 02, 05. 360000 gives 100 hours, shown with three digits because only values under 10 are
    /// padded.
    /// </summary>
    void UpdateCountdownTimer(long secondsRemaining)
    {
        long seconds = secondsRemaining;

        long numSecondsInHour = 60 * 60;
        long hours = seconds / numSecondsInHour;
        seconds -= hours * numSecondsInHour;

        long numSecondsInMin = 60;
        long minutes = seconds / numSecondsInMin;
        seconds -= minutes * numSecondsInMin;

        string hourName = hours.ToString();
        if (hours < 10)
            hourName = "0" + hours.ToString();

        hoursLabel.text = hourName;

        string minuteName = minutes.ToString();
        if (minutes < 10)
            minuteName = "0" + minutes.ToString();

        minutesLabel.text = minuteName;

        string secondsName = seconds.ToString();
        if (seconds < 10)
            secondsName = "0" + seconds.ToString();

        secondsLabel.text = secondsName;
    }
    
    /// <summary>
    /// Also toggles the button on each instantiated power-up, skipping instances without a
    /// UIButton.
    /// </summary>
    public void EnableDialogButtons(bool enable)
    {
        actionButton.isEnabled = enable;
        closeButton.isEnabled = enable;

        foreach (var inst in PowerupInstantiators)
        {
            UIButton powerupButton = inst.Instance.GetComponent<UIButton>();
            if (powerupButton) {
                powerupButton.isEnabled = enable;
            }
        }
    }
    
    /// <summary>
    /// The base call plays the generic click and unhooks the action button, so the level load
    /// starts at most once per dialog. Equipped types are read from the icons' Equipped flags.
    /// </summary>
    protected override void OnActionButtonClick()
    {
        base.OnActionButtonClick();
        AudioManager.instance.Play("GSKPlayConfirm");

        Player player = DataManager.Instance.GetCurrentPlayer();
        player.SetPowerupsEquipped(GetEquippedPowerupTypes());

        var powerupTypes = this.GetEquippedPowerupTypes();

        // An equipped fireworks box is also queued as a purchase item on the player, taken from
        // the map power-up store.
        if (powerupTypes.Contains(PowerupType.PUP_FIREWORKS_BOX))
        {
            player.AddItemToPurchase(this.GetFireworksBoxPurchaseItem());
        }

        player.SetPowerupsEquipped(powerupTypes);

        // Handle ball packs
        if(powerupTypes.Contains(PowerupType.PUP_EXTRA_PLAY))
        {
            // Extra play equips exactly one extra-ball pack; without it, the else branch clears
            // the ball packs with an empty list.
            player.SetBallPacksEquipped(new List<int> { (int)BallPackType.EXTRA_BALL });
        }
        else
        {
            player.SetBallPacksEquipped(new List<int>());
        }

        StartCoroutine(GoToLevel());
    }
    
    /// <summary>
    /// Waits half a second, then loads the level of the challenge the manager last queried, not the
    /// field set by SetChallenge. If there is no such challenge, the dialog closes instead.
    /// </summary>
    protected IEnumerator GoToLevel()
    {
        yield return new WaitForSeconds(0.5f);
        
        ChallengeManager challengeManager = DataManager.Instance.ChallengeManager;
        Challenge challenge = challengeManager.GetLastQueriedChallenge();
        
        if (challenge == null)
        {
            this.OnClose();
            yield break;
        }
        
        string levelId = challenge.Level.levelId;
        SlingoKingdom.InitData initParam = new SlingoKingdom.InitData();
        initParam.LevelId = challenge.Level.levelId;
        initParam.LevelData = challenge.Level;
        initParam.ActiveChallenge = challenge;
        LoadingManager.SwitchToLevel(initParam);
    }

    /// <summary>
    /// Looks up the fireworks box in the map power-up store by matching an item's description to
    /// the enum name.
    /// </summary>
    private PurchaseItem GetFireworksBoxPurchaseItem()
    {
        var store = PurchaseManager.instance.GetStoreById("power_up_store_mobile_map");
        var items = store.GetItems();
        var result = items.First(purchaseItem =>
        {
            return purchaseItem.description == PowerupType.PUP_FIREWORKS_BOX.ToString();
        });

        if(result == null)
        {
            throw new NullReferenceException("Store must contain a PUP_FIREWORKS_BOX item");
        }

        return result;
    }

    /// <summary>
    /// Collects the types of icons whose Equipped flag is set, in icon order; the list is empty
    /// when none are equipped.
    /// </summary>
    private List<PowerupType> GetEquippedPowerupTypes()
    {
        List<PowerupType> equippedPowerupTypes = new List<PowerupType>();
        foreach (PowerupIconMap powerupIcon in this.PowerupButtons)
        {
            if (powerupIcon.Equipped) {
                equippedPowerupTypes.Add(powerupIcon.PowerupType);
            }
        }
        return equippedPowerupTypes;
    }
    
    public override void OnClose()
    {
        base.OnClose();
        StartCoroutine(this.DismissAndQuit());
    }

    /// <summary>
    /// Power-up setup runs only in play mode, since Application.isPlaying is false in the editor
    /// outside it, and it runs before the base configuration.
    /// </summary>
    protected override void Configure()
    {
        DataManager dataMan = DataManager.Instance;

        if (Application.isPlaying)
        {
            ConfigurePowerupButtons();
        }

        base.Configure();
    }

    private void DoneUnlockPowerupLoop()
    {
    }
    
    /// <summary>
    /// True only when the player has data for the level and has played it at least once; a level
    /// without data counts as unplayed.
    /// </summary>
    bool hasLevelBeenPlayed(string levelId)
    {
        bool result = false;
        Player player = DataManager.Instance.GetCurrentPlayer();

        ServerLevelData currentLevelData = player.GetLevelDataViaId(levelId);
        
        if (currentLevelData != null && currentLevelData.playCount > 0)
        {
            result = true;
        }
        
        return result;
    }
    
    /// <summary>
    /// Builds the icons in order. First each slot gets its type, stock, cap, premium flag and lock
    /// state from server config. Then come the featured marks, then the click and inventory
    /// handlers, and last a local inventory request.
    /// </summary>
    private void ConfigurePowerupButtons()
    {
        PowerupButtons = new List<PowerupIconMap>();
        foreach (PrefabInstantiator inst in PowerupInstantiators)
        {
            PowerupIconMap button = inst.GetComponentOfInstance<PowerupIconMap>();
            button.Initialize(null);
            PowerupButtons.Add(button);
        }

        DataManager dataMan = DataManager.Instance;
        ServerConfig serverConfig = dataMan.serverConfig;
        SlingoConfig slingoConfig = dataMan.GetSlingoConfig();
        Dictionary<PowerupType, PowerupData> powerUpDataList = slingoConfig.Powerups;

        try
        {
            // The server value is JSON whose "data" list holds power-up type names in slot order,
            // e.g. PUP_EXTRA_PLAY then PUP_FIREWORKS_BOX fill slots 0 and 1. Names past the last
            // slot are skipped.
            string powerupsString = serverConfig[ServerConfig.POWERUPS_LEVEL_SELECT];

            Dictionary<string, object> dict = Json.Deserialize(powerupsString) as Dictionary<string, object>;
            List<object> powerupOrderDeserialized = dict["data"] as List<object>;
            int highestUnlockedLevelIndex = dataMan.GetLastUnlockedLevelIndex();

            for (int ii = 0; ii < powerupOrderDeserialized.Count; ++ii)
            {
                if (ii >= this.PowerupButtons.Count)
                {
                    continue;
                }
                
                // An unknown name throws, and the catch below turns that into the config-file
                // fallback for all slots.
                if (!Enum.IsDefined(typeof(PowerupType), (string)powerupOrderDeserialized[ii])) {
                    string error = "<color=red>Error in server config: " + (string)powerupOrderDeserialized[ii] + "is not a power up type</color>";
                    throw new System.Exception(error);
                }

                var powerUpButton = this.PowerupButtons[ii];
                PowerupType powerUpType = EnumUtils.FindByName<PowerupType>((string)powerupOrderDeserialized[ii]);
                int storeStock = 0;
                // The cap stays at -1 unless the free fireworks case below sets it to 1.
                int MAX_STORE_STOCK = -1;
                
                // Special situation: For free fireworks, we display the PowerupType.PUP_FIREWORKS_BOX_PREMIUM for which we show the free count coming from the store.
                // This way, it patches the quanity of one item (from an item store) to get a result of the item from a different store.
                if (powerUpType == PowerupType.PUP_FIREWORKS_BOX_PREMIUM)
                {
                    var player = DataManager.Instance.GetCurrentPlayer();
                    // The free daily fireworks apply only when the device is online and the daily
                    // claim is still open. The slot then shows the free box type with the box's
                    // count and a cap of 1; otherwise the premium type keeps a stock of 5.
                    if (NetworkWrapper.Instance.IsOnline && player.AreDailyFireworksUnclaimed())
                    {
                        storeStock = FireworksBox.GetFireworksInBox();
                        powerUpType = PowerupType.PUP_FIREWORKS_BOX;
                        MAX_STORE_STOCK = 1;
                    }
                    else
                    {
                        storeStock = 5;
                    }
                }
                
                powerUpButton.Initialize(powerUpType, storeStock, MAX_STORE_STOCK);

                // Every type shown must exist in the map power-up store. A missing item throws and
                // sends the method to the fallback.
                var purchasedItem = PurchaseManager.instance.GetItemByDescription(powerUpType.ToString(), "power_up_store_mobile_map");

                if(purchasedItem == null)
                {
                    throw new NullReferenceException(string.Format("No purchase item found with type {0}", powerUpType));
                }
                
                // Items that cost premium gold mark the icon as premium.
                if (purchasedItem.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString())
                {
                    powerUpButton.Premium = true;
                }

                if (powerUpDataList.ContainsKey(powerUpType))
                {
                    PowerupData powerUpData = powerUpDataList[powerUpType];
                    int levelToUnlockIndex = dataMan.GetLevelIndexById(powerUpData.UnlockLevel);

                    // A power-up counts as unlocked when its unlock level lies strictly before the
                    // highest unlocked level, and an unlock level that is not found (index -1)
                    // never counts. Example: unlock index 4 with highest 6 gives unlocked; unlock
                    // index 6 with highest 6 gives locked.
                    bool bIsUnlocked = levelToUnlockIndex < highestUnlockedLevelIndex && levelToUnlockIndex != -1;
                    Player player = DataManager.Instance.GetCurrentPlayer();
                    bool bAlreadyUnlocked = false;
                    // The stat is a comma-separated list of type ids; "3, 7" becomes [3, 7] after
                    // trimming. A non-numeric entry makes Convert.ToInt32 throw, which lands in
                    // the fallback.
                    string unlocks = player.GetStat("pup.intro.unlocks");
                    if (unlocks != null)
                    {
                        var powerUpIntroUnlocks = unlocks.Split(',').Select((p) => Convert.ToInt32(p.Trim())).ToList<int>();
                        bAlreadyUnlocked = powerUpIntroUnlocks.Contains(powerUpData.TypeId);
                    }

                    if (bIsUnlocked)
                    {
                        int currentPlayerLevelIndex = dataMan.GetLevelIndexById(player.CurrentLevelId);

                        // Even when unlocked, the icon locks while the player is at or before the
                        // unlock level and has not played the level after it. Fireworks box types
                        // and ids already in the stat are exempt. Example: unlock index 4, current
                        // index 3, next level unplayed and id absent gives a locked icon.
                        if (currentPlayerLevelIndex <= levelToUnlockIndex)
                        {
                            string poweUpUnlockLevelId = dataMan.GetNextLevelId(powerUpData.UnlockLevel);
                            if (!this.hasLevelBeenPlayed(poweUpUnlockLevelId))
                            {
                                switch(powerUpType)
                                {
                                    // These cases mean they will NOT lock
                                    case PowerupType.PUP_FIREWORKS_BOX: 
                                    case PowerupType.PUP_FIREWORKS_BOX_PREMIUM: break;
                                        
                                    // All other cases will be default to getting locked unless they have already been unlocked
                                    default:
                                    {
                                        if (!bAlreadyUnlocked)
                                        {
                                            powerUpButton.Lock(true);
                                        }
                                    } break;
                                }
                            }
                        }
                    }
                    else
                    {
                        powerUpButton.Lock(true);
                    }
                }
            }
        }
        // Failed to load powerups from server, falling back to slingo config file
        catch (System.Exception)
        {
            // In the fallback, each slot takes the game config's type at the same index with stock
            // 0 and cap -1. Having more slots than config entries throws from here, outside the
            // try.
            for (int ii = 0; ii < this.PowerupButtons.Count; ++ii)
            {
                if (ii >= slingoConfig.SelectDialogPowerups.Count)
                {
                    throw new System.Exception("The number of powerups is more than what is defined in game config!!!");
                }

                PowerupButtons[ii].Initialize(slingoConfig.SelectDialogPowerups[ii], 0, -1);
            }
        }

        //Now we want to see if there are any featured powerups
        string[] featuredPowerups = new string[] { };
        // Featured names come as a comma-separated server value and are trimmed; "PUP_EXTRA_PLAY,
        // PUP_FIREWORKS_BOX" marks those two. Without the key, no icon is featured.
        if (serverConfig.ContainsKey("powerups.mobile.featured"))
        {
            string featuredPowerupsString = serverConfig["powerups.mobile.featured"];

            featuredPowerups = featuredPowerupsString.Split(',');
            for (int ii = 0; ii < featuredPowerups.Length; ++ii)
            {
                featuredPowerups[ii] = featuredPowerups[ii].Trim();
            }
        }

        foreach (var powerup in this.PowerupButtons)
        {
            // Array.Find returns null for strings when no element matches, so featured is true
            // only on an exact name match.
            bool featured = System.Array.Find(featuredPowerups, s => s == powerup.PowerupType.ToString()) != null;

            powerup.SetFeatured(featured);
        }
        
        // Set up the listener after the icons are equipped
        foreach (var powerup in this.PowerupButtons)
        {
            // Removing before adding keeps repeated configuration, as Start and Configure both do,
            // from attaching the handler twice.
            powerup.ClickEvent -= this.OnPowerupIconClicked;
            powerup.ClickEvent += this.OnPowerupIconClicked;
        }

        // The same remove-then-add applies to the inventory listener. The request that follows is
        // answered through OnInventoryUpdated, which sets each icon's stock.
        EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdated);
        EventDispatcher.AddListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdated);
        
        EventDispatcher.TriggerEvent(new RequestInventoryLocalEvent());
    }

    /// <summary>
    /// Icons with stock toggle their equipped state, while empty ones open the purchase popup for
    /// that type from the map power-up store.
    /// </summary>
    private void OnPowerupIconClicked(PowerupIcon powerupIcon)
    {
        var dialogPowerupIcon = (PowerupIconMap)powerupIcon;

        if (powerupIcon.Stock > 0)
        {
            dialogPowerupIcon.ToggleEquipped();
        }
        else
        {
            PowerupPurchasePopupData data = new PowerupPurchasePopupData(powerupIcon.PowerupType, "power_up_store_mobile_map");
            EventDispatcher.TriggerEvent(new CreatePopupEvent(DialogType.POWERUP_PURCHASING, data));
        }
    }
    
    /// <summary>
    /// The event's stock map is indexed by each icon's type, so it must contain every shown type. A
    /// rise in stock is recorded as the purchased amount: stock 2 followed by an event with 5
    /// stores 3 for that type. A drop or no change only updates the icon.
    /// </summary>
    void OnInventoryUpdated(IEvent evt) {
        var inventoryUpdatedLocalEvent = (InventoryUpdatedLocalEvent) evt;
        DataManager dataManager = DataManager.Instance;
        
        if (dataManager.PowerupsPurchased == null)
        {
            dataManager.PowerupsPurchased = new Dictionary<PowerupType, int>();
        }
        
        foreach (PowerupIconMap powerupButton in PowerupButtons) {
            int stockDifference = inventoryUpdatedLocalEvent.PowerupStock[powerupButton.PowerupType] - powerupButton.Stock;
            if (stockDifference > 0) {
                dataManager.PowerupsPurchased[powerupButton.PowerupType] = stockDifference;
            }
            powerupButton.Stock = inventoryUpdatedLocalEvent.PowerupStock[powerupButton.PowerupType];
        }
    }

    /// <summary>
    /// Fades from full to zero opacity, then dispatches the finished event only when
    /// SlingoKingdom.instance is null.
    /// </summary>
    IEnumerator DismissAndQuit()
    {
        // dismiss the dialog
        yield return StartCoroutine(this.Fade(1.0f, 0.0f));
        

        // If SlingoKingdom doesn't exist, dispatch that the popup is finished
        if (SlingoKingdom.instance == null)
        {
            DispatchFinishedEvent();
        }
    }
    
    /// <summary>
    /// OnFadeInComplete runs only after the fade to full opacity has finished.
    /// </summary>
    protected override IEnumerator FadeIn()
    {
        yield return StartCoroutine(this.Fade(0.0f, 1.0f));
        OnFadeInComplete();
    }
    
    /// <summary>
    /// Re-enables what OnFocusLost disabled: the action and close buttons and every icon, with a
    /// guard for icons not yet built.
    /// </summary>
    public override void OnFocusGained()
    {
        base.OnFocusGained();
        actionButton.isEnabled = true;
        closeButton.isEnabled = true;
        if (PowerupButtons != null) {
            PowerupButtons.ForEach(powerupIcon => powerupIcon.Disabled = false);
        }
    }

    public override void OnFocusLost()
    {
        base.OnFocusLost();
        actionButton.isEnabled = false;
        closeButton.isEnabled = false;
        if (PowerupButtons != null) {
            PowerupButtons.ForEach(powerupIcon => powerupIcon.Disabled = true);
        }
    }
    
    /// <summary>
    /// Only a change to offline closes the dialog; coming back online does nothing.
    /// </summary>
    void OnInternetConnectionChanged(IEvent e) {
        var evt = e as InternetConnectionChangeEvent;
        if (evt.isOnline) {
            return;
        }
        OnClose();
    }
}
