/*
 * Runs the pre-level powerup store popup. Start loads the player and config, builds one card per
 * enabled powerup from the default powerup store, sets up the extra-spin selector from the spin
 * store, and attaches listeners. Every change is applied to both the portrait and the landscape
 * element groups, but only the portrait equip bar is asked what is equipped. Picking a card opens
 * a confirmation dialog. Confirming creates a purchase action that either runs at once or is
 * queued while a currency store is pushed, and its completion callback adds the item to both bars.
 * Play hands the equipped types and spin to the player, then switches to the level given to
 * SetLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using com.pellano.slingo.events;

public class StorePowerup : BasePopup
{
    /// <summary>
    /// One set of the controls that differ between portrait and landscape layouts. The popup holds
    /// two of these and mirrors each change into both, so a control added here must be handled in
    /// both groups wherever the others are touched.
    /// </summary>
    [Serializable]
    public class PowerupElementGroup
    {
        public PowerupEquipBar EquipBarView;

        public UIButton BackButton;
        public UILabel BackButtonLabel;

        public UIButton PlayButton;
        public GameObject PlayButtonPointer;
        public UILabel PlayButtonLabel;

        public ExtraSpinSelector ExtraSpinSelector;
        public GameObject ExtraSpinPointer;
    }

    /// <summary>
    /// Limit on copies of one powerup type counted by the player as owned or marked for purchase.
    /// OnPowerupIconClick refuses a further selection once the count reaches it.
    /// </summary>
    public const int MAX_POWERUP_INSTANCES = 1;
    /// <summary>
    /// OnSpinPurchaseClick treats a click on a spin item already marked this many times as a
    /// toggle-off, not as a purchase.
    /// </summary>
    public const int MAX_SPIN_INSTANCES = 1;

    public PowerupElementGroup PortraitElements;
    public PowerupElementGroup LandscapeElements;

    public UIGrid PowerupCardGrid;

    public UIScrollView PowerupCardScrollView;
    public UIPanel PowerupCardPanel;

    public PowerupCardItem FeaturedPowerupCard;
    public PowerupCardItem storeItemPrefab;

    public PowerupConfirmationDialog ConfirmationDialog;

    /// <summary>
    /// Cards built by CreateStoreItems, including the featured card when it is used. Locking, equip
    /// state, lookup by type id and tutorial highlighting all walk this list.
    /// </summary>
    private List<PowerupCardItem> PowerupEntries;

    /// <summary>
    /// Powerup config keyed by type, read in Start. GetPowerupData returns null when this is null
    /// or lacks the key.
    /// </summary>
    private Dictionary<PowerupType, PowerupData> Powerups;
    /// <summary>
    /// Display order for cards. When this list is empty, CreateStoreItems sorts by unlock level
    /// instead.
    /// </summary>
    private List<PowerupType> PowerupDisplayPriority;

    /// <summary>
    /// Spin item whose purchase completed. Play turns it into the only ball-pack id handed to the
    /// player, and every unequip path resets it to null.
    /// </summary>
    private PurchaseItem SpinEquipped;

    /// <summary>
    /// Fetched in Start. Each affordability check compares its balance with the cost already marked
    /// for purchase plus the new item's cost.
    /// </summary>
    private Player Player;
    /// <summary>
    /// Set only by SetLevel. It is the level Play loads and the argument passed with the sign-in
    /// dialog on Back.
    /// </summary>
    private string LevelId;
    private LevelData LevelData;

    /// <summary>
    /// The single in-flight purchase action. Each new selection replaces it, and OnStorePurchase
    /// reads its item when a currency store reports completion.
    /// </summary>
    private PurchasePowerupAction purchaseAction;

    /// <summary>
    /// Remembered at click time so the later completion callbacks know which card or selector to
    /// mark equipped.
    /// </summary>
    private PowerupCardItem currentPowerupSelectEntry;
    private ExtraSpinSelector currentSpinSelector;

    /// <summary>
    /// Frame names reported by the tutorial manager's current tutorial. OnTutorialStepBegin and
    /// OnTutorialStepEnd switch on them.
    /// </summary>
    internal class TutorialStep
    {
        public const string CLAIM_SPINNERS = "Step2";
        public const string SELECTING_POWERUP = "Step3";
        public const string EQUIPPING_POWERUP = "Step3A";
        public const string EQUIPPING_SPINNERS = "Step4";
        public const string CLICKING_PLAY = "Step5";
    }


    public static string prefabPath = "Prefabs/Popups/PowerUpPurchasing";

    /// <summary>
    /// Runs before Start, so the card list exists before CreateStoreItems fills it.
    /// </summary>
    void Awake()
    {
        PopupType = DialogType.STORE;

        PowerupEntries = new List<PowerupCardItem>();
        SpinEquipped = null;
    }

    // Use this for initialization
    void Start()
    {
        // The steps below depend on order: the player and config must be loaded before cards are
        // built, and cards must exist before lock state is applied to them.
        Player = DataManager.Instance.GetCurrentPlayer();

        // Moves the template card out of the grid and hides it, so Reposition lays out only its
        // clones. CreateStoreItems destroys the template after cloning when the store has items.
        if (PowerupCardGrid != null && storeItemPrefab != null)
        {
            storeItemPrefab.transform.parent = PowerupCardGrid.transform.parent;
            storeItemPrefab.gameObject.SetActive(false);
        }

        PortraitElements.BackButtonLabel.text = Localization.Localize("store_powerup_dialog_back_button_label");
        LandscapeElements.BackButtonLabel.text = Localization.Localize("store_powerup_dialog_back_button_label");

        PortraitElements.PlayButtonLabel.text = Localization.Localize("store_powerup_dialog_play_button_label");
        LandscapeElements.PlayButtonLabel.text = Localization.Localize("store_powerup_dialog_play_button_label");

        PortraitElements.EquipBarView.Configure(Player);
        LandscapeElements.EquipBarView.Configure(Player);

        // Unequipping from the bars is allowed here, but it is switched off again below while a
        // tutorial is running.
        PortraitElements.EquipBarView.AllowUnequip = true;
        LandscapeElements.EquipBarView.AllowUnequip = true;

        PortraitElements.ExtraSpinPointer.SetActive(false);
        LandscapeElements.ExtraSpinPointer.SetActive(false);

        PortraitElements.PlayButtonPointer.SetActive(false);
        LandscapeElements.PlayButtonPointer.SetActive(false);

        PowerupCardScrollView.contentPivot = UIWidget.Pivot.Left;

        Powerups = DataManager.Instance.GetSlingoConfig().Powerups;

        PowerupDisplayPriority = DataManager.Instance.GetSlingoConfig().PowerupDisplayPriority;

        // Tutorial mode is chosen only when the player's current level id is "L4" and the powerup
        // config loaded. It skips featured items and starts the next tutorial.
        bool tutorialMode = (Player.CurrentLevelId == "L4" && Powerups != null) ? true : false;
        CreateStoreItems(tutorialMode);

        // Must follow CreateStoreItems, because it walks the cards that call creates.
        DeterminePowerupsLockedByLevel();

        base.Configure();

        if (tutorialMode)
        {
            // Subscribing before PlayNextTutorial lets the first step's show event reach
            // OnTutorialStepBegin.
            TutorialManager.Instance.TutorialGameObjectShowEvent += OnTutorialStepBegin;
            TutorialManager.Instance.TutorialGameObjectHideEvent += OnTutorialStepEnd;

            TutorialManager.Instance.PlayNextTutorial();
        }

        // Checked on its own rather than through tutorialMode, so it applies whenever the manager
        // reports a tutorial running. In that case spin clicks, unequipping, close and Back are
        // disabled, and Play stays off until the CLICKING_PLAY step. Play's click handler is
        // attached later by OnPurchaseSpinsActionExecuted.
        if (TutorialManager.Instance.IsTutorialOn)
        {
            //handle spinner UI when in the middle of a tutorial
            RemoveSpinListeners();

            PortraitElements.EquipBarView.AllowUnequip = false;
            LandscapeElements.EquipBarView.AllowUnequip = false;

            closeButton.gameObject.SetActive(false);

            PortraitElements.BackButton.gameObject.SetActive(false);
            LandscapeElements.BackButton.gameObject.SetActive(false);

            PortraitElements.PlayButton.isEnabled = false;
            LandscapeElements.PlayButton.isEnabled = false;

            PortraitElements.ExtraSpinSelector.SetEnabled(false);
            LandscapeElements.ExtraSpinSelector.SetEnabled(false);
        }
        else
        {
            EventDelegate.Add(PortraitElements.BackButton.onClick, OnBackButtonClick);
            EventDelegate.Add(LandscapeElements.BackButton.onClick, OnBackButtonClick);
            EventDelegate.Add(PortraitElements.PlayButton.onClick, OnPlayButtonClick);
            EventDelegate.Add(LandscapeElements.PlayButton.onClick, OnPlayButtonClick);
        }

        // The confirm handler is attached in both modes, because the tutorial also walks through
        // confirming a powerup.
        EventDelegate.Add(ConfirmationDialog.PurchaseButton.onClick, OnEquipConfirmClick);

        ConfirmationDialog.Hide();

        // The store-open analytics event is sent only while online.
        if (NetworkWrapper.Instance.IsOnline)
        {
            DrareVanManager.Instance.UiEvent("powerup_store_open");
        }
    }

    /// <summary>
    /// Handles each tutorial step as it is shown. SELECTING_POWERUP points at the vision card and
    /// disables every other card. EQUIPPING_SPINNERS shows the spin pointer and re-enables the
    /// selectors that Start disabled. CLICKING_PLAY re-enables Play.
    /// </summary>
    private void OnTutorialStepBegin()
    {
        string currentTutorialStep = TutorialManager.Instance.GetCurrentTutorial().frame;
        switch (currentTutorialStep)
        {
            case TutorialStep.SELECTING_POWERUP:
                foreach (PowerupCardItem entry in PowerupEntries)
                {
                    if (entry.GetPowerUpData().Type == PowerupType.PUP_SLINGO_VISION)
                    {
                        entry.FingerAnim.SetActive(true);
                    }
                    else
                    {
                        entry.SetDisabled(true);
                    }
                }
                break;
            case TutorialStep.EQUIPPING_SPINNERS:
                PortraitElements.ExtraSpinPointer.SetActive(true);
                LandscapeElements.ExtraSpinPointer.SetActive(true);

                PortraitElements.ExtraSpinSelector.SetEnabled(true);
                LandscapeElements.ExtraSpinSelector.SetEnabled(true);

                break;
            case TutorialStep.CLICKING_PLAY:
                PortraitElements.PlayButton.isEnabled = true;
                LandscapeElements.PlayButton.isEnabled = true;
                break;
            default:
                // no implementation needed
                break;
        }
    }

    /// <summary>
    /// Only the spin-step pointer is hidden when a step ends. The finger animation and the Play
    /// pointer are cleared by their click handlers.
    /// </summary>
    private void OnTutorialStepEnd()
    {
        string currentTutorialStep = TutorialManager.Instance.GetCurrentTutorial().frame;
        switch (currentTutorialStep)
        {
            case TutorialStep.EQUIPPING_SPINNERS:
                PortraitElements.ExtraSpinPointer.SetActive(false);
                LandscapeElements.ExtraSpinPointer.SetActive(false);
                break;
            default:
                // no implementation needed
                break;
        }
    }

    /// <summary>
    /// Ends any running tutorial first. It then removes the pending spin (only when no tutorial is
    /// reported) and the unlocked bar slots' items from the player's purchase list, and finally
    /// closes through the base class.
    /// </summary>
    public override void OnClose()
    {
        if (TutorialManager.Instance.IsTutorialOn)
        {
            TutorialManager.Instance.EndTutorial();
        }

        UnequipSpinSelectors();
        UnequipPowerupEquipBar();

        base.OnClose();
    }

    /// <summary>
    /// Tutorial events are detached only while a tutorial is reported on. The store listeners are
    /// detached in every case.
    /// </summary>
    void OnDestroy()
    {
        if (TutorialManager.Instance.IsTutorialOn)
        {
            TutorialManager.Instance.TutorialGameObjectShowEvent -= OnTutorialStepBegin;
            TutorialManager.Instance.TutorialGameObjectHideEvent -= OnTutorialStepEnd;
        }

        RemoveStoreEventListeners();
    }

    /// <summary>
    /// Must be called before Play or Back, which both use LevelId. The argument must be non-null,
    /// since its levelId is read directly.
    /// </summary>
    public void SetLevel(LevelData ld)
    {
        LevelData = ld;
        LevelId = ld.levelId;
    }

    /// <summary>
    /// Builds the card list in stages. It keeps enabled items whose description names a PowerupType
    /// that has config data and an unlock level that is either known or "N/A". It then removes one
    /// fireworks variant, sorts, and instantiates. Featured items go onto the single featured card
    /// and are skipped in tutorial mode; the rest become grid clones. Every card is configured and
    /// subscribed to clicks.
    /// </summary>
    private void CreateStoreItems(bool tutorialMode)
    {
        //configure powerup list
        Store powerupStore = PurchaseManager.instance.GetStoreById("power_up_store_default");
        if (powerupStore != null)
        {
            PurchaseItem[] PowerUpItems = powerupStore.GetItems();
            if (PowerUpItems != null && PowerUpItems.Length > 0)
            {
                List<KeyValuePair<PurchaseItem, PowerupData>> purchaseList = new List<KeyValuePair<PurchaseItem, PowerupData>>();

                for (int i = 0; i < PowerUpItems.Length; i++)
                {
                    PurchaseItem item = PowerUpItems[i];

                    if (item.enabled)
                    {
                        PowerupData pd = null;

                        //Parse the enum type for this powerup and get its data
                        if (Enum.IsDefined(typeof(PowerupType), item.description))
                        {
                            pd = this.GetPowerupData((PowerupType)Enum.Parse(typeof(PowerupType), item.description));

                            // Items with no config or an empty unlock level are dropped without a
                            // warning. Only a description that names no enum value logs one.
                            if (pd != null && !string.IsNullOrEmpty(pd.UnlockLevel))
                            {
                                //Don't show a power up that isn't unlocked
                                if (DataManager.Instance.GetLevelIndexById(pd.UnlockLevel) >= 0 || pd.UnlockLevel == "N/A")
                                {
                                    purchaseList.Add(new KeyValuePair<PurchaseItem, PowerupData>(item, pd));
                                }
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning("StorePowerup.CreateStoreItems() - No PowerupType enum is defined for \"" + item.description + "\".");
                        }
                    }
                }

                // Hide fireworks box, per PM
                if (NetworkWrapper.Instance.IsOnline && Player.AreDailyFireworksUnclaimed())
                {
                    // Online with unclaimed daily fireworks removes the premium box; every other
                    // case removes the plain box. Each call removes only the first match.
                    purchaseList = RemovePowerupTypeFromPurchaseItems(purchaseList, PowerupType.PUP_FIREWORKS_BOX_PREMIUM);
                }
                else
                {
                    purchaseList = RemovePowerupTypeFromPurchaseItems(purchaseList, PowerupType.PUP_FIREWORKS_BOX);
                }

                // A non-empty display priority list takes precedence over unlock-level ordering.
                // Both orderings break ties by cost.
                if(PowerupDisplayPriority.Count > 0)
                {
                    purchaseList = SortPurchaseListByPowerupDisplayPriority(purchaseList);
                }
                else
                {
                    purchaseList = SortPurchaseListByUnlockLevel(purchaseList);
                }

                // Records whether the featured card received an item, which decides its visibility
                // below.
                bool featured = false;
                for (int i = 0; i < purchaseList.Count; i++)
                {
                    PurchaseItem item = purchaseList[i].Key;
                    PowerupData pd = purchaseList[i].Value;

                    PowerupCardItem entry = null;

                    if (purchaseList[i].Key.featured)
                    {
                        if (tutorialMode == false)
                        {
                            entry = FeaturedPowerupCard;
                            featured = true;
                        }
                        else
                        {
                            // In tutorial mode featured items are skipped, leaving only grid cards
                            // for the tutorial to highlight.
                            continue;
                        }
                    }
                    else
                    {
                        // Clones the template under the grid. The clone has to be activated
                        // because Start deactivated the template.
                        GameObject newStoreItemObject = NGUITools.AddChild(PowerupCardGrid.gameObject, storeItemPrefab.gameObject);
                        newStoreItemObject.transform.localScale = Vector3.one;
                        newStoreItemObject.SetActive(true);

                        entry = newStoreItemObject.GetComponent<PowerupCardItem>();
                    }

                    entry.Configure(item, pd, Player);
                    entry.PurchaseClickedEvent += this.OnPowerupIconClick;

                    PowerupEntries.Add(entry);
                }

                FeaturedPowerupCard.gameObject.SetActive(featured);

                // Reposition lays out the new children, then ResetPosition scrolls back to the
                // left pivot set in Start.
                this.PowerupCardGrid.Reposition();
                this.PowerupCardScrollView.ResetPosition();

                // The template is no longer needed once every clone exists.
                UnityEngine.Object.Destroy(storeItemPrefab.gameObject);
            }
        }

        //configure spin list
        Store spinStore = PurchaseManager.instance.GetStoreById("spin_store_default");
        // Only the spin item described as EXTRA_SPINS_4 configures the selectors, and both
        // selectors get the same item. If no item matches, the selectors stay unconfigured.
        if (spinStore != null)
        {
            PurchaseItem[] SpinItems = spinStore.GetItems();
            if (SpinItems != null && SpinItems.Length > 0)
            {
                for (int i = 0; i < SpinItems.Length; i++)
                {
                    if (SpinItems[i].description == SpinSelectorType.EXTRA_SPINS_4.ToString())
                    {
                        PortraitElements.ExtraSpinSelector.Configure(SpinItems[i], Player);
                        LandscapeElements.ExtraSpinSelector.Configure(SpinItems[i], Player);
                    }
                }
            }
        }

        // Runs after the selectors are configured, because AddSpinListeners reads the portrait
        // selector's purchase item.
        AddStoreEventListeners();
    }

    /// <summary>
    /// Removes in place only the first pair whose powerup type matches, and returns the same list.
    /// When nothing matches, the list is unchanged.
    /// </summary>
    private List<KeyValuePair<PurchaseItem, PowerupData>> RemovePowerupTypeFromPurchaseItems(List<KeyValuePair<PurchaseItem, PowerupData>> purchaseList, PowerupType powerupType)
    {
        int indexToRemove = -1;
        for (int i = 0; i < purchaseList.Count; i++)
        {
            if (purchaseList[i].Value.Type == powerupType)
            {
                indexToRemove = i;
                break;
            }
        }

        if (indexToRemove > -1)
        {
            purchaseList.RemoveAt(indexToRemove);
        }

        return purchaseList;
    }

    /// <summary>
    /// Sorts the purchase items by using the (PowerData)UnlockLevel assigned to them.
    /// If power up Level is the same then it will be sorted by its cost.
    /// </summary>
    /// <param name="purchaseList">Purchase list.</param>
    private List<KeyValuePair<PurchaseItem, PowerupData>> SortPurchaseListByUnlockLevel(List<KeyValuePair<PurchaseItem, PowerupData>> purchaseList)
    {
        // Sorts by lower level index first and, on equal indices, by lower cost. Example: an item
        // at index 5 costing 200 and one at index 2 costing 500 put the index-2 item first without
        // comparing cost.
        purchaseList.Sort(delegate(KeyValuePair<PurchaseItem, PowerupData> firstPair,
        KeyValuePair<PurchaseItem, PowerupData> nextPair)
        {
            int firstUnlockLevelIndex = DataManager.Instance.GetLevelIndexById(firstPair.Value.UnlockLevel);
            int nextUnlockLevelIndex = DataManager.Instance.GetLevelIndexById(nextPair.Value.UnlockLevel);

            int levelComparison = firstUnlockLevelIndex.CompareTo(nextUnlockLevelIndex);

            if (levelComparison == 0)
            {
                return firstPair.Key.cost.CompareTo(nextPair.Key.cost);
            }
            else
            {
                return levelComparison;
            }
        });

        return purchaseList;
    }

    /// <summary>
    /// Sorts the purchase items based on the PowerupType's current position within the configured display priority.
    /// If the PowerupType cannot be found it is placed after all listed types.
    /// </summary>
    /// <returns>The purchase list by powerup display priority.</returns>
    /// <param name="purchaseList">Purchase list.</param>
    private List<KeyValuePair<PurchaseItem, PowerupData>> SortPurchaseListByPowerupDisplayPriority(List<KeyValuePair<PurchaseItem, PowerupData>> purchaseList)
    {
        purchaseList.Sort(delegate(KeyValuePair<PurchaseItem, PowerupData> firstPair,
        KeyValuePair<PurchaseItem, PowerupData> nextPair)
        {
            // Types missing from the priority list map to int.MaxValue, so they follow every
            // listed type, and two missing types fall through to the cost comparison. Example:
            // priority [A, B] with items C (cost 10), A (cost 30) and B (cost 5) gives A, B, C.
            // List.Sort is unstable, so equal type and cost leave their order unspecified.
            int firstPosition = PowerupDisplayPriority.IndexOf(firstPair.Value.Type);
            if(firstPosition < 0)
            {
                firstPosition = int.MaxValue;
            }

            int nextPosition = PowerupDisplayPriority.IndexOf(nextPair.Value.Type);
            if(nextPosition < 0)
            {
                nextPosition = int.MaxValue;
            }

            int comparePositions = firstPosition.CompareTo(nextPosition);
            if (comparePositions != 0)
            {
                return comparePositions;
            }
            //sort by cost amount since PowerupType positions are the same
            else
            {
                return firstPair.Key.cost.CompareTo(nextPair.Key.cost);
            }
        });

        return purchaseList;
    }

    /// <summary>
    /// Linear search that returns the first card whose powerup TypeId equals the given number, or
    /// null when none does.
    /// </summary>
    private PowerupCardItem GetPowerupCardItemViaPowerupId(int powerupId)
    {
        PowerupCardItem selectEntry = null;

        for (int i = 0, size = PowerupEntries.Count; i < size; i++)
        {
            PowerupCardItem entry = PowerupEntries[i];

            if (entry.GetPowerUpData().TypeId == powerupId)
            {
                selectEntry = entry;
                break;
            }
        }

        return selectEntry;
    }

    /// <summary>
    /// Returns null when the config is absent or lacks the type. CreateStoreItems treats that as a
    /// reason not to show the item.
    /// </summary>
    private PowerupData GetPowerupData(PowerupType powerupId)
    {
        PowerupData powerUpData = null;

        //search the config file for the powerup info
        if (this.Powerups != null && this.Powerups.ContainsKey(powerupId))
        {
            powerUpData = this.Powerups[powerupId];
        }

        return powerUpData;
    }

    /// <summary>
    /// A card is unlocked only when its level lookup is not -1 and its index is strictly below the
    /// last unlocked index. Example: with a last unlocked index of 4, a card at index 3 is unlocked
    /// and one at 4 is locked. A lookup result of -1 always locks the card.
    /// </summary>
    private void DeterminePowerupsLockedByLevel()
    {
        DataManager dm = DataManager.Instance;

        //get the index for the last unlocked level
        int lastUnlockedLevelIndex = dm.GetLastUnlockedLevelIndex();

        foreach (PowerupCardItem entry in PowerupEntries)
        {
            int levelIndex = dm.GetLevelIndexById(entry.GetPowerUpData().UnlockLevel);
            bool isLocked = !(lastUnlockedLevelIndex > levelIndex && levelIndex != -1);
            entry.SetLocked(isLocked);
        }

    }

    /// <summary>
    /// Recomputes each card's equipped flag from the portrait bar alone, which relies on both bars
    /// holding the same items.
    /// </summary>
    private void UpdateEquipButtons()
    {
        for (int i = 0, size = PowerupEntries.Count; i < size; i++)
        {
            PowerupCardItem entry = PowerupEntries[i];
            var isEquipped = false;

            if (PortraitElements.EquipBarView.ContainsPurchaseItem(entry.GetPurchaseItem()))
            {
                isEquipped = true;
            }

            entry.SetEquipped(isEquipped);
        }
    }

    /// <summary>
    /// Unequip events from either bar go to one handler, and that handler updates both bars itself.
    /// </summary>
    private void AddStoreEventListeners()
    {
        PortraitElements.EquipBarView.UnequipClickedEvent += OnUnequipClicked;
        LandscapeElements.EquipBarView.UnequipClickedEvent += OnUnequipClicked;

        AddSpinListeners();
    }

    /// <summary>
    /// Detaches the handlers that Start, AddStoreEventListeners and the tutorial spin step can
    /// attach.
    /// </summary>
    private void RemoveStoreEventListeners()
    {
        PortraitElements.EquipBarView.UnequipClickedEvent -= OnUnequipClicked;
        LandscapeElements.EquipBarView.UnequipClickedEvent -= OnUnequipClicked;

        RemoveSpinListeners();

        EventDelegate.Remove(PortraitElements.BackButton.onClick, OnBackButtonClick);
        EventDelegate.Remove(LandscapeElements.BackButton.onClick, OnBackButtonClick);
        EventDelegate.Remove(PortraitElements.PlayButton.onClick, OnPlayButtonClick);
        EventDelegate.Remove(LandscapeElements.PlayButton.onClick, OnPlayButtonClick);

        EventDelegate.Remove(ConfirmationDialog.PurchaseButton.onClick, OnEquipConfirmClick);
    }

    /// <summary>
    /// During a tutorial, returns without subscribing when the portrait selector's item is
    /// described as "EXTRA_SPINS_2". Otherwise both selectors' clicks go to OnSpinPurchaseClick. In
    /// tutorial runs Start removes the first subscription, and OnPurchasePowerupActionExecuted
    /// calls this again after the powerup is equipped.
    /// </summary>
    private void AddSpinListeners()
    {
        bool shouldAddListeners = true;

        if(TutorialManager.Instance.IsTutorialOn && PortraitElements.ExtraSpinSelector.GetPurchaseItem().description == "EXTRA_SPINS_2")
        {
            shouldAddListeners = false;
        }

        if(shouldAddListeners)
        {
            PortraitElements.ExtraSpinSelector.PurchaseClickedEvent += OnSpinPurchaseClick;
            LandscapeElements.ExtraSpinSelector.PurchaseClickedEvent += OnSpinPurchaseClick;
        }
    }

    private void RemoveSpinListeners()
    {
        PortraitElements.ExtraSpinSelector.PurchaseClickedEvent -= OnSpinPurchaseClick;
        LandscapeElements.ExtraSpinSelector.PurchaseClickedEvent -= OnSpinPurchaseClick;
    }

    /// <summary>
    /// Called through Invoke by its string name, so renaming this method stops Play's delayed
    /// switch without any compile error.
    /// </summary>
    private void GoToNextLevel()
    {
        LoadingManager.SwitchToLevel(LevelId);
    }


    /// <summary>
    /// Pushes the coin store and listens for its outcome. The cancel handler always removes both
    /// subscriptions; the complete handler removes them only when it recognised the store and
    /// currency.
    /// </summary>
    private void DisplayCoinStore()
    {
        PopupManager.Instance.RequestPushDialog(DialogType.COIN_STORE);

        EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, OnCurrencyStoreCancel);
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, OnStorePurchase);
    }

    /// <summary>
    /// Used when premium gold is short. It pushes the STORE dialog type and listens with the same
    /// pair of handlers as DisplayCoinStore.
    /// </summary>
    private void DisplaySpinnerStore()
    {
        PopupManager.Instance.RequestPushDialog(DialogType.STORE);

        EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, OnCurrencyStoreCancel);
        EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, OnStorePurchase);
    }

    /// <summary>
    /// Discards the actions queued with AddPurchaseAction when the currency store closes without a
    /// purchase.
    /// </summary>
    private void OnCurrencyStoreCancel(IEvent evt)
    {
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, OnCurrencyStoreCancel);
        EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, OnStorePurchase);

        //clear any pending actions if we leave the store without completing a purchase
        PurchaseManager.instance.ClearPurchaseActions();
    }

    /// <summary>
    /// Re-checks affordability after a currency purchase when the store type matches the item's
    /// currency. Example: 300 coins, 250 already marked and a cost of 100 gives 300 &lt; 350, so
    /// the coin store is pushed again. With 400 coins the queued action stack runs instead. When
    /// neither the store type nor the currency matches, the listeners stay attached.
    /// </summary>
    private void OnStorePurchase(IEvent evt)
    {
        //proceed to purchase the powerup

        var levelComplete = false;

        PurchaseItem item = purchaseAction.GetItem();
        if (item == null)
        {
            return;
        }

        // The explicit cast throws InvalidCastException if the dispatched event is not a
        // PurchaseCompleteEvent.
        PurchaseCompleteEvent purchaseCompleteEvent = (PurchaseCompleteEvent)evt;

        if (purchaseCompleteEvent.StoreType == "premiumStores"
            && item.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString())
        {
            levelComplete = true;

            if (Player.PremiumGold < Player.GetPowerupsToPurchaseCost(CurrencyType.PREMIUM_GOLD) + item.cost)
            {
                AudioManager.instance.Play("GSKPwrupNullClick");

                DisplaySpinnerStore();
            }
            else
            {
                PurchaseManager.instance.ExecutePurchaseActionStack();
            }
        }

        if (purchaseCompleteEvent.StoreType == "nonPremiumStores"
            && item.costCurrencyType == CurrencyType.COINS.ToString())
        {
            levelComplete = true;

            if (Player.Coins < Player.GetPowerupsToPurchaseCost(CurrencyType.COINS) + item.cost)
            {
                AudioManager.instance.Play("GSKPwrupNullClick");

                DisplayCoinStore();
            }
            else
            {
                PurchaseManager.instance.ExecutePurchaseActionStack();
            }
        }

        if(levelComplete)
        {
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, OnCurrencyStoreCancel);
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, OnStorePurchase);
        }
    }

    /// <summary>
    /// Closes first, which clears the pending items, then requests the sign-in dialog for the same
    /// level.
    /// </summary>
    private void OnBackButtonClick()
    {
        this.OnClose();
        PopupManager.Instance.RequestPushDialog(DialogType.SIGNIN, LevelId);
    }

    /// <summary>
    /// In the level-"L4" tutorial, Play only ends the tutorial and loads the level; the equipped
    /// types and spin are not handed to the player in that branch. Otherwise it stores the portrait
    /// bar's types and at most one spin id, then switches level after half a second.
    /// </summary>
    private void OnPlayButtonClick()
    {
        AudioManager.instance.Play("GSKPlayConfirm");

        if (TutorialManager.Instance.IsTutorialOn && Player.CurrentLevelId == "L4")
        {

            PortraitElements.PlayButtonPointer.SetActive(false);
            LandscapeElements.PlayButtonPointer.SetActive(false);

            TutorialManager.Instance.EndTutorial();

            this.Invoke("GoToNextLevel", 0.5f);
        }
        else
        {
            Player.SetPowerupsEquipped(PortraitElements.EquipBarView.GetEquippedPowerupTypes());

            List<int> equipIds = new List<int>();
            if (SpinEquipped != null)
            {
                equipIds.Add(SpinEquipped.id);
            }
            Player.SetBallPacksEquipped(equipIds);

            this.Invoke("GoToNextLevel", 0.5f);
        }
    }

    /// <summary>
    /// Ignored while a tutorial runs. The portrait bar is asked first for the removed data and the
    /// landscape bar is the fallback. Both bars then drop the slot, the matching card is unmarked,
    /// and its item leaves the pending purchases.
    /// </summary>
    private void OnUnequipClicked(int slot)
    {
        if (!TutorialManager.Instance.IsTutorialOn)
        {
            //Determine if we clicked on portrait or landscape view
            PowerupData pd = PortraitElements.EquipBarView.GetLastPowerupDataRemoved() ?? LandscapeElements.EquipBarView.GetLastPowerupDataRemoved();

            PowerupCardItem powerupSelectEntry = this.GetPowerupCardItemViaPowerupId(pd.TypeId);
            PortraitElements.EquipBarView.UnequipPowerup(slot);
            LandscapeElements.EquipBarView.UnequipPowerup(slot);
            powerupSelectEntry.SetEquipped(false);
            Player.RemoveItemToPurchase(powerupSelectEntry.GetPurchaseItem());

            AudioManager.instance.Play("GSKPwrupRemoveFromSlot");

            this.UpdateEquipButtons();
        }
    }

    /// <summary>
    /// The checks run in a fixed order. An equipped card is toggled off first, outside tutorials.
    /// Next, a full bar or an instance count at MAX_POWERUP_INSTANCES refuses with the error sound.
    /// Only then is the confirmation dialog shown, and during a tutorial only for the vision
    /// powerup. Example: a count of 1 against a maximum of 1 refuses even when a slot is free.
    /// </summary>
    private void OnPowerupIconClick(PowerupCardItem powerupSelectEntry)
    {
        PurchaseItem currentPurchaseItem = powerupSelectEntry.GetPurchaseItem();
        int instanceCount = Player.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(powerupSelectEntry.GetPowerUpData());

        if (PortraitElements.EquipBarView.ContainsPurchaseItem(currentPurchaseItem) && !TutorialManager.Instance.IsTutorialOn)
        {
            //Unequip a power up
            PortraitElements.EquipBarView.RemovePurchaseItem(currentPurchaseItem);
            LandscapeElements.EquipBarView.RemovePurchaseItem(currentPurchaseItem);
            powerupSelectEntry.SetEquipped(false);

            AudioManager.instance.Play("GSKPwrupRemoveFromSlot");

            Player.RemoveItemToPurchase(currentPurchaseItem);
        }
        else if (PortraitElements.EquipBarView.IsFull())
        {
            //no slots open, play error sound
            AudioManager.instance.Play("GSKPwrupNullClick");
        }
        else if (instanceCount >= MAX_POWERUP_INSTANCES)
        {
            //Player already has this powerup equipped the max number of permitted times
            AudioManager.instance.Play("GSKPwrupNullClick");
        }
        else if (!TutorialManager.Instance.IsTutorialOn || powerupSelectEntry.GetPowerUpData().Type == PowerupType.PUP_SLINGO_VISION)
        {
            AudioManager.instance.Play("GSKGenericClick");

            ConfirmationDialog.Configure(currentPurchaseItem);
            ConfirmationDialog.Show();

            // Tutorial only: hides the card's pointer animation and advances the tutorial.
            if (TutorialManager.Instance.IsTutorialOn)
            {
                powerupSelectEntry.FingerAnim.SetActive(false);
                TutorialManager.Instance.OnActionClicked();
            }
        }
    }

    /// <summary>
    /// Finds the card by matching the item's id against each card's TypeId and builds a fresh
    /// purchase action. The action is queued, and a currency store opened, only when the player
    /// can't cover this cost on top of what is already marked. Otherwise it executes at once, and
    /// completion is handled by OnPurchasePowerupActionExecuted.
    /// </summary>
    private void OnEquipConfirmClick()
    {
        PurchaseItem pi = ConfirmationDialog.PurchaseItem;

        currentPowerupSelectEntry = this.GetPowerupCardItemViaPowerupId(pi.id);

        ConfirmationDialog.Hide();

        purchaseAction = new PurchasePowerupAction();
        // Subscribed before Initialize and Execute, so a completion raised during Execute is still
        // caught.
        purchaseAction.PurchaseActionCompleteEvent += OnPurchasePowerupActionExecuted;
        purchaseAction.Initialize(pi);

        // Example: 500 coins, 450 already marked and a cost of 100 gives 500 < 550, so the action
        // is queued. An item priced in any other currency skips both checks and executes.
        if (pi.costCurrencyType == CurrencyType.COINS.ToString()
            && Player.Coins < Player.GetPowerupsToPurchaseCost(CurrencyType.COINS) + pi.cost)
        {
            PurchaseManager.instance.AddPurchaseAction(purchaseAction);

            AudioManager.instance.Play("GSKPwrupNullClick");

            DisplayCoinStore();
        }
        else if (pi.costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString()
            && Player.PremiumGold < Player.GetPowerupsToPurchaseCost(CurrencyType.PREMIUM_GOLD) + pi.cost)
        {
            PurchaseManager.instance.AddPurchaseAction(purchaseAction);

            AudioManager.instance.Play("GSKPwrupNullClick");

            DisplaySpinnerStore();
        }
        else
        {
            purchaseAction.Execute();
        }
    }

    /// <summary>
    /// Unsubscribes itself first. It then marks the remembered card equipped and adds the item,
    /// with that card's powerup data, to both bars.
    /// </summary>
    private void OnPurchasePowerupActionExecuted(PurchaseItem item)
    {
        purchaseAction.PurchaseActionCompleteEvent -= OnPurchasePowerupActionExecuted;

        currentPowerupSelectEntry.SetEquipped(true);

        AudioManager.instance.Play("GSKConversionClick");
        AudioManager.instance.Play("GSKPwrupAddToSlot");

        PortraitElements.EquipBarView.AddPurchaseItem(item, currentPowerupSelectEntry.GetPowerUpData());
        LandscapeElements.EquipBarView.AddPurchaseItem(item, currentPowerupSelectEntry.GetPowerUpData());

        // In a tutorial, equipping the powerup is the point where spin clicks are attached and the
        // next step begins.
        if (TutorialManager.Instance.IsTutorialOn)
        {
            AddSpinListeners();
            TutorialManager.Instance.OnActionClicked();
        }
    }

    /// <summary>
    /// Clears any current spin selection first. Outside tutorials, a click on an item already
    /// marked MAX_SPIN_INSTANCES times is treated as a toggle-off. Otherwise the spin is bought
    /// with a fresh action that is checked against coins only and is never queued when coins are
    /// short.
    /// </summary>
    private void OnSpinPurchaseClick(ExtraSpinSelector spinSelector)
    {
        this.currentSpinSelector = spinSelector;

        PurchaseItem pi = spinSelector.GetPurchaseItem();
        // Counted before UnequipSpinSelectors removes the portrait selector's item from the
        // pending list.
        int numSpinsEquipped = Player.GetItemsToPurchaseViaId(pi.storeId, pi.id).Count;

        //remove the currentSpinSelector selection
        UnequipSpinSelectors();

        if (numSpinsEquipped == MAX_SPIN_INSTANCES && !TutorialManager.Instance.IsTutorialOn)
        {
            AudioManager.instance.Play("GSKPwrupRemoveFromSlot");
            Player.RemoveItemToPurchase(pi);
            spinSelector.SetEquipped(false);
            SpinEquipped = null;

            return;
        }

        purchaseAction = new PurchasePowerupAction();
        purchaseAction.PurchaseActionCompleteEvent += OnPurchaseSpinsActionExecuted;
        purchaseAction.Initialize(pi);

        if (Player.Coins < Player.GetPowerupsToPurchaseCost(CurrencyType.COINS) + spinSelector.GetPurchaseItem().cost)
        {
            AudioManager.instance.Play("GSKPwrupNullClick");

            DisplayCoinStore();
        }
        else
        {
            purchaseAction.Execute();
        }
    }

    /// <summary>
    /// Records the spin and marks the clicked selector equipped. In a tutorial, the EXTRA_SPINS_4
    /// purchase ends the spin step: it detaches spin clicks, attaches the Play handlers that Start
    /// left off, advances the tutorial and shows the Play pointer.
    /// </summary>
    private void OnPurchaseSpinsActionExecuted(PurchaseItem item)
    {
        purchaseAction.PurchaseActionCompleteEvent -= OnPurchaseSpinsActionExecuted;

        currentSpinSelector.SetEquipped(true);
        SpinEquipped = item;

        AudioManager.instance.Play("GSKConversionClick");
        AudioManager.instance.Play("GSKPwrupAddToSlot");

        if (TutorialManager.Instance.IsTutorialOn && item.description == SpinSelectorType.EXTRA_SPINS_4.ToString())
        {
            RemoveSpinListeners();

            EventDelegate.Add(PortraitElements.PlayButton.onClick, OnPlayButtonClick);
            EventDelegate.Add(LandscapeElements.PlayButton.onClick, OnPlayButtonClick);

            TutorialManager.Instance.OnActionClicked();

            PortraitElements.PlayButtonPointer.SetActive(true);
            LandscapeElements.PlayButtonPointer.SetActive(true);
        }
    }

    private void OnCancelSpinPurchaseClick(ExtraSpinSelector spinSelector)
    {
        AudioManager.instance.Play("GSKPwrupRemoveFromSlot");

        spinSelector.SetEquipped(true);
        UnequipSpinSelectors();
    }

    /// <summary>
    /// Outside tutorials, clears both selectors and removes the portrait selector's item, which
    /// CreateStoreItems gives to both selectors.
    /// </summary>
    private void UnequipSpinSelectors()
    {
        if (!TutorialManager.Instance.IsTutorialOn)
        {
            PortraitElements.ExtraSpinSelector.SetEquipped(false);
            LandscapeElements.ExtraSpinSelector.SetEquipped(false);

            var pi = PortraitElements.ExtraSpinSelector.GetPurchaseItem();

            Player.RemoveItemToPurchase(pi);

            SpinEquipped = null;
        }
    }

    /// <summary>
    /// Walks only the portrait bar, skipping locked and empty slots, and removes each remaining
    /// slot's item from the player's pending purchases. The bars keep their contents.
    /// </summary>
    private void UnequipPowerupEquipBar()
    {
        for (int i = 0; i < PortraitElements.EquipBarView.EquipmentSlots.Count; i++)
        {
            if (!PortraitElements.EquipBarView.EquipmentSlots[i].IsLocked)
            {
                PurchaseItem purchaseItem = PortraitElements.EquipBarView.EquipmentSlots[i].GetPurchaseItem();
                if (purchaseItem != null)
                {
                    Player.RemoveItemToPurchase(purchaseItem);
                }
            }
        }
    }
}
