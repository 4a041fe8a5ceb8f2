/*
 * Wraps one PlayerData record and presents it to the game as currency balances, map and level
 * progress, powerup inventory, a purchase basket, friend assists, player stats and timers, mostly
 * by passing each call on to PlayerData. The parameterless constructor builds a starter payload
 * and feeds it through ParseServerData. The other two constructors take an existing record or a
 * serialized string. Initialize creates the InventoryMediator and subscribes two event handlers,
 * and Destroy removes them. Local inventory changes are written back to PlayerData and saved
 * through DataManager, while SetStat sends a stat to the server before storing it locally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo;
using com.pellano.network;
using com.pellano.network.request;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.utils;
using com.pellano.slingo.data.powerups;

namespace com.pellano.slingo.player
{
    /// <summary>
    /// Per-player state lives in playerData, while the static MAX_HEARTS is shared by every
    /// instance and is filled in by ReadDataFromString or ParseServerData.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Map node id used as the starting last-played, current and furthest level in the default
        /// payload.
        /// </summary>
        public const string INITIAL_MAP_LEVEL = "L1";
        /// <summary>
        /// Sets both the starting assist slots in the default payload and the most ids
        /// GetFriendAssists will return.
        /// </summary>
        public const int MAX_FRIEND_ASSISTS = 3;
        
        /// <summary>
        /// Backing store for almost every member; the string constructor leaves it null until
        /// ReadDataFromString creates it.
        /// </summary>
        private PlayerData playerData;

        /// <summary>
        /// Heart cap used by AddHearts. It stays 0 until ReadDataFromString or ParseServerData sets
        /// it from the maxHearts account value, or from MAX_HEARTS_DEFAULT when that value is
        /// absent.
        /// </summary>
        public static int MAX_HEARTS;
        /// <summary>
        /// Fallback cap of 5, used when account data carries no maxHearts entry.
        /// </summary>
        static readonly int MAX_HEARTS_DEFAULT = 5;

        /// <summary>
        /// Replaced as a whole by SetFacebookData, and OnFacebookMessagesRetrieved writes messages
        /// into whichever object is current at that moment.
        /// </summary>
        public FacebookPlayerInfo facebookData { get; private set; }
        public bool showInbox { get; set; }
        /// <summary>
        /// Created by Initialize and destroyed in Destroy; its serialized inventory is what
        /// OnInventoryUpdatedLocal copies into playerData.
        /// </summary>
        public InventoryMediator InventoryMediator { get; private set; }

        /// <summary>
        /// Set to true by the first FACEBOOK_MESSAGES_RETRIEVED event handled, and nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool hasRetrievedFacebookMessages = false;
        /// <summary>
        /// Consecutive-day count for the fireworks box, held only in memory, starting at 1 and
        /// changed through SetConsecutiveDays.
        /// </summary>
        private int consecutiveDays = 1;

        /// <summary>
        /// Builds a new player from a fixed starter payload: id 0, 50 premium gold, 5 hearts, no
        /// coins or ringos, L1 as the last-played, current and furthest level, and full assist
        /// slots.
        /// </summary>
        public Player()
        {
            playerData = new PlayerData();
            facebookData = new FacebookPlayerInfo();
            Dictionary<string, object> serverData = new Dictionary<string, object>();
            serverData.Add("id", "0");
            serverData.Add("name", "Player");

            Dictionary<string, object> currency = new Dictionary<string, object>();
            currency.Add(CurrencyType.COINS.ToString(), 0);
            currency.Add(CurrencyType.PREMIUM_GOLD.ToString(), 50);
            currency.Add(CurrencyType.HEARTS.ToString(), 5);
            currency.Add(CurrencyType.RINGOS.ToString(), 0);
            serverData.Add("currency", currency);

            serverData.Add("xp", 0);
            serverData.Add("lastPlayedMapLevel", INITIAL_MAP_LEVEL);
            serverData.Add("currentMapLevel", INITIAL_MAP_LEVEL);
            serverData.Add("maxLevelReached", INITIAL_MAP_LEVEL);
            serverData.Add("slots", MAX_FRIEND_ASSISTS);
            serverData.Add("fux", false);

            // Parsing fills playerData and, while MAX_HEARTS is still 0, sets the heart cap;
            // Initialize then attaches the mediator and listeners.
            ParseServerData(serverData);
            Initialize();
        }

        /// <summary>
        /// Uses the given record as is and does not touch MAX_HEARTS, so the cap keeps whatever
        /// value an earlier parse left, or 0.
        /// </summary>
        public Player(PlayerData playerData)
        {
            this.playerData = playerData;
            Initialize();
        }

        /// <summary>
        /// Initialize runs while playerData is still null, which works because Initialize never
        /// reads it; ReadDataFromString then creates and fills the record.
        /// </summary>
        public Player(string serializedData)
        {
            Initialize();
            ReadDataFromString(serializedData);
        }

        /// <summary>
        /// Creates a fresh InventoryMediator and subscribes both handlers; Destroy undoes both.
        /// </summary>
        public void Initialize()
        {
            InventoryMediator = new InventoryMediator();
            EventDispatcher.AddListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal);
            EventDispatcher.AddListener(SlingoEventType.FACEBOOK_MESSAGES_RETRIEVED, OnFacebookMessagesRetrieved);
        }

        /// <summary>
        /// Destroys the mediator and unsubscribes both handlers so a discarded Player no longer
        /// reacts to these events.
        /// </summary>
        public void Destroy()
        {
            if (InventoryMediator != null)
            {
                InventoryMediator.Destroy();
            }

            EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal);
            EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_MESSAGES_RETRIEVED, OnFacebookMessagesRetrieved);
        }

        public void SetFacebookData(FacebookPlayerInfo fbData)
        {
            facebookData = fbData;
        }

        /// <summary>
        /// Copies the mediator's serialized inventory into playerData first, so the save coroutine
        /// started next persists the updated powerups.
        /// </summary>
        private void OnInventoryUpdatedLocal(IEvent evt)
        {
            playerData.WritePowerups(InventoryMediator.GetSerializedInventory());

            DataManager.Instance.StartCoroutineSavePlayerData();
        }

        /// <summary>
        /// Expects a FacebookMessagesRetrievedEvent, since InboxMessages is read from the as-cast
        /// result without a null check. It records the retrieval, stores the messages, then
        /// announces the change.
        /// </summary>
        private void OnFacebookMessagesRetrieved(IEvent evt)
        {
            FacebookMessagesRetrievedEvent fbEvent = evt as FacebookMessagesRetrievedEvent;

            hasRetrievedFacebookMessages = true;
            facebookData.SetCurrentMessages(fbEvent.InboxMessages);

            EventDispatcher.TriggerEvent(new FacebookMessagesChangedEvent());
        }

        public bool HasRetrievedFacebookMessages()
        {
            return hasRetrievedFacebookMessages;
        }

        /// <summary>
        /// Reads the global tutorial state rather than anything stored on this player, so it is the
        /// same for every instance.
        /// </summary>
        public bool IsInFUX
        {
            get
            {
                return TutorialManager.Instance.IsTutorialOn;
            }
        }

        /// <summary>
        /// A negative stored heart count is reported as 0, and the stored value itself is left
        /// unchanged.
        /// </summary>
        public int Hearts
        {
            get
            {
                int hearts = playerData.GetCurrency(CurrencyType.HEARTS);
                return Math.Max(hearts, 0);
            }
        }

        /// <summary>
        /// Coins, PremiumGold and Ringos return the stored value with no clamping, so a negative
        /// balance is reported as it is.
        /// </summary>
        public int Coins
        {
            get
            {
                return playerData.GetCurrency(CurrencyType.COINS);
            }
        }

        public int PremiumGold
        {
            get
            {
                return playerData.GetCurrency(CurrencyType.PREMIUM_GOLD);
            }
        }
        
        public int Ringos
        {
            get
            {
                return playerData.GetCurrency(CurrencyType.RINGOS);
            }
        }

        public string LastPlayedLevelId
        {
            get
            {
                return (string)playerData.GetAccountData("lastPlayedMapLevel");
            }
            set
            {
                playerData.SetAccountData("lastPlayedMapLevel", value);
            }
        }

        public int MaximumAvailableMapReached
        {
            get
            {
                // Stays at map 1 unless both the per-map furthest-level dictionary and the
                // configured map data are present.
                int maxMapReached = 1;
                Dictionary<string,object> maxLevelsArray = (Dictionary<string,object>)playerData.GetAccountData(AccountData.MAX_MAP_LEVELS);
                Dictionary<int,MapData> mapDataDict = ConfigManager.Instance.Config.MapData;
                if (maxLevelsArray != null && mapDataDict != null)
                {
                    // MaxMapId from the map state is clamped to 1..7 and also serves as the string
                    // key into the furthest-level dictionary.
                    maxMapReached = Mathf.Clamp(playerData.GetMapStateData().MaxMapId,  1, 7);
                    if (maxLevelsArray.ContainsKey(maxMapReached.ToString()) && mapDataDict.ContainsKey(maxMapReached))
                    {
                        MapData mapData = mapDataDict[maxMapReached];

                        string nodeId = (string)maxLevelsArray[maxMapReached.ToString()];
                        // The player moves on to the next map when the furthest node on this map
                        // is its final gate and that gate is unlocked, or when the node number is
                        // beyond the map's last level. The gate lookup only runs when the node id
                        // contains G and matches maxGate.
                        int nodeInt = StringUtils.NodeIdToInt(nodeId);

                        // unlocked max gate, or past the max level
                        if ((nodeId.Contains("G") && nodeInt == mapData.maxGate && GetGateDataViaId(nodeId).locked == false) || nodeInt > mapData.maxLevel)
                        {
                            // Example: with MaxMapId 2 and a node that converts to 31 on a map
                            // whose maxLevel is 30, the result becomes 3.
                            maxMapReached++;
                        }
                    }
                }
                // The final clamp keeps the result at 7 even when map 7 is complete, and at 1 when
                // nothing is set.
                return Mathf.Clamp(maxMapReached,1,7);
            }
            // Only registers the map: when value has no entry, it adds an empty level list under
            // that key and writes the state back; an existing entry is left alone.
            set
            {
                ServerMapStateData mapState = playerData.GetMapStateData();
                if(!mapState.levels.ContainsKey(value.ToString()))
                {
                    mapState.levels.Add(value.ToString(), new List<ServerLevelData>());
                    playerData.SetMapStateData(mapState);
                }
            }
        }

        public string MaximumLevelIdReached 
        {
            get
            {
                // Uses the entry count as the map key, which assumes maps are stored under keys
                // 1..n with no gaps; with keys 1, 2 and 3 it reads entry 3. Returns null when the
                // dictionary or that key is missing.
                string maxLevelId = null;

                Dictionary<string, object> maxLevelsArray = (Dictionary<string,object>)playerData.GetAccountData(AccountData.MAX_MAP_LEVELS);
                if (maxLevelsArray != null)
                {
                    string accountDataMapId = maxLevelsArray.Count.ToString();
                    if (maxLevelsArray.ContainsKey(accountDataMapId))
                    {
                        maxLevelId = (string)maxLevelsArray[accountDataMapId];
                    }
                }

                return maxLevelId;
            }

            set
            {
                // Writes to the same key the getter reads: the entry count, or 1 when the
                // dictionary is empty or absent. With keys 1 and 2, a new value replaces entry 2,
                // so this setter never opens a new map key beyond the current count.
                string accMapId = "1";

                Dictionary<string, object> maxLevelsArray = (Dictionary<string, object>)playerData.GetAccountData(AccountData.MAX_MAP_LEVELS);
                if (maxLevelsArray != null)
                {
                    if (maxLevelsArray.Count != 0)
                    {
                        accMapId = maxLevelsArray.Count.ToString();
                    }
                    if (maxLevelsArray.ContainsKey(accMapId))
                    {
                        maxLevelsArray[accMapId] = value;
                    }
                    else
                    {
                        maxLevelsArray.Add(accMapId, value);
                    }
                }
                else
                {
                    if (maxLevelsArray == null)
                    {
                        maxLevelsArray = new Dictionary<string, object>();
                    }
                    maxLevelsArray.Add(accMapId, value);
                }
                // The dictionary is always written back, which also stores a newly created one.
                playerData.SetAccountData(AccountData.MAX_MAP_LEVELS, maxLevelsArray);
            }
        }

        public string CurrentLevelId
        {
            get
            {
                return (string)playerData.GetAccountData("currentMapLevel");
            }
            set
            {
                playerData.SetAccountData("currentMapLevel", value);
            }
        }

        public int CurrentMap
        {
            get
            {
                // Convert.ToInt32 turns a null account value into 0, so an unset current map reads
                // as 0; LastPlayedMap behaves the same way.
                return Convert.ToInt32(playerData.GetAccountData("currentMap"));
            }
            set
            {
                playerData.SetAccountData("currentMap", value);
            }
        }

        public int LastPlayedMap
        {
            get
            {
                return Convert.ToInt32(playerData.GetAccountData("lastPlayedMap"));
            }
            set
            {
                playerData.SetAccountData("lastPlayedMap", value);
            }
        }

        public string UserId
        {
            get { return playerData.UserId; }
        }

        public ServerMapStateData MapStateData
        {
            get
            { 
                return playerData.GetMapStateData(); 
            }
            set 
            {
                playerData.SetMapStateData(value);
            }
        }

        /// <summary>
        /// Adds with no bound, so a negative amount can take the coin balance below zero;
        /// AddPremiumGold works the same way.
        /// </summary>
        public void AddCoins(int coinsToAdd)
        {
            int newCoinTotal = Coins + coinsToAdd;
            playerData.SetCurrency(CurrencyType.COINS, newCoinTotal);
        }

        public void AddPremiumGold(int goldToAdd)
        {
            int newSpinnerTotal = PremiumGold + goldToAdd;
            playerData.SetCurrency(CurrencyType.PREMIUM_GOLD, newSpinnerTotal);
        }

        /// <summary>
        /// Clamps the new total to 0..MAX_HEARTS: with 4 hearts, a cap of 5 and +3, it stores 5;
        /// with 1 heart and -3 it stores 0. While MAX_HEARTS is still 0, any positive total is
        /// stored as 0.
        /// </summary>
        public void AddHearts(int heartsToAdd)
        {
            int newHeartsTotal = Hearts + heartsToAdd;
            if (newHeartsTotal > MAX_HEARTS)
            {
                newHeartsTotal = MAX_HEARTS;
            }
            else if (newHeartsTotal < 0)
            {
                newHeartsTotal = 0;
            }
            playerData.SetCurrency(CurrencyType.HEARTS, newHeartsTotal);
        }

        /// <summary>
        /// Floors the total at 0 but applies no upper cap.
        /// </summary>
        public void AddRingos(int numRingos)
        {
            int newRingosTotal = Ringos + numRingos;
            if (newRingosTotal < 0)
            {
                newRingosTotal = 0;
            }
            playerData.SetCurrency(CurrencyType.RINGOS, newRingosTotal);
        }

        /// <summary>
        /// Level and gate results are recorded in playerData only; nothing is saved or announced
        /// from here.
        /// </summary>
        public void AddLevelResult(LevelResult result)
        {
            playerData.AddLevelResult(result);
        }

        public void AddGateResult(GateResult result)
        {
            playerData.AddGateResult(result);
        }

        public ServerLevelData GetLevelDataViaId(string levelId)
        {
            return playerData.GetLevelDataViaId(levelId);
        }

        public ServerGateData GetGateDataViaId(string gateId)
        {
            return playerData.GetGateDataViaId(gateId);
        }

        /// <summary>
        /// Asks the map state for the ringo price of unlocking the given gate.
        /// </summary>
        public int GetGateRingoUnlockCost(string gateId)
        {
            return playerData.GetMapStateData().GetGateUnlockCost(gateId);
        }

        /// <summary>
        /// Add an inventory spin (like what is received after a boss level)
        /// </summary>
        /// <param name="newInventorySpin">new inventory spin</param>
        public void AddInventorySpin(InventorySpinData newInventorySpin)
        {
            playerData.AddInventorySpin(newInventorySpin);
        }

        /// <summary>
        /// Subtracts the item cost, truncated to int, from the matching ref balance and stores that
        /// balance, so a caller's running totals stay in step with playerData across several items.
        /// Only COINS and PREMIUM_GOLD are accepted; any other currency throws.
        /// </summary>
        private void DeductCurrency(PurchaseItem purchaseItem, ref int coinBalance, ref int spinnerBalance)
        {
            CurrencyType cType = EnumUtils.FindByName<CurrencyType>(purchaseItem.costCurrencyType);
            if (cType == CurrencyType.COINS)
            {
                coinBalance -= (int)purchaseItem.cost;
                playerData.SetCurrency(cType, coinBalance);
            }
            else if (cType == CurrencyType.PREMIUM_GOLD)
            {
                spinnerBalance -= (int)purchaseItem.cost;
                playerData.SetCurrency(cType, spinnerBalance);
            }
            else
            {
                throw new Exception("Player is not configured to make purchases with CurrencyType." + cType);
            }
        }

        /// <summary>
        /// Adds the powerup straight to the inventory with no currency deduction.
        /// </summary>
        public void AddFreePowerupToInventory(PowerupData pd)
        {
            playerData.AddInventoryPowerUp(pd);
        }

        /// <summary>
        /// Each basket change fires PlayerInventoryChangedEvent after playerData is updated, so
        /// listeners read the new basket.
        /// </summary>
        public void AddItemToPurchase(PurchaseItem item)
        {
            playerData.AddItemToPurchase(item);
            EventDispatcher.TriggerEvent(new PlayerInventoryChangedEvent());
        }

        public void RemoveItemToPurchase(PurchaseItem item)
        {
            playerData.RemoveItemToPurchase(item);
            EventDispatcher.TriggerEvent(new PlayerInventoryChangedEvent());
        }
        
        public void ClearItemsToPurchase()
        {
            playerData.ClearItemsToPurchase();
            EventDispatcher.TriggerEvent(new PlayerInventoryChangedEvent());
        }

        public List<PurchaseItem> GetItemsToPurchase()
        {
            return playerData.GetItemsToPurchase();
        }

        /// <summary>
        /// Returns a new list of basket items that match both storeId and id; it is empty when
        /// nothing matches.
        /// </summary>
        public List<PurchaseItem> GetItemsToPurchaseViaId(string storeId, int id)
        {
            List<PurchaseItem> itemsToPurchase = new List<PurchaseItem>();
            List<PurchaseItem> itemsMarkedForPurchase = playerData.GetItemsToPurchase();
            for (int i = 0, n = itemsMarkedForPurchase.Count; i < n; i++)
            {
                PurchaseItem item = itemsMarkedForPurchase[i];
                if (item.storeId == storeId &&
                    item.id == id)
                {
                    itemsToPurchase.Add(item);
                }
            }
            return itemsToPurchase;
        }

        /// <summary>
        /// Get an InventorySpinData item from the inventory
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>spin data for the specified id, null if not found</returns>
        public InventorySpinData GetSpinFromInventory(int id)
        {
            return playerData.GetSpinFromInventory(id);
        }

        /// <summary>
        /// call after powerup used
        /// </summary>
        /// <param name="powerupType"></param>
        public void UsePowerup(int powerupType)
        {
            playerData.UsePowerup(powerupType);
        }

        public PowerupData GetPowerupFromInventory(int powerupId)
        {
            return playerData.GetPowerupFromInventory(powerupId);
        }

        public int GetPowerupsToPurchaseCost(CurrencyType currencyType)
        {
            return playerData.GetPowerupsToPurchaseCost(currencyType);
        }

        /// <summary>
        /// Returns the usable currency of the passed in currencyType, this excludes any powerups the player has marked to buy before the session
        /// </summary>
        /// <param name="currencyType"></param>
        /// <returns></returns>
        public int GetUsableBalance(CurrencyType currencyType)
        {
            int unreportedBalance = 0;

			// While a level is running and has not ended, coins or gold won in it are not yet in
			// the stored balance, so they are added here. Other currencies get no in-game
			// adjustment.
			if (SlingoKingdom.instance != null && (SlingoKingdom.instance.currentGame != null && !SlingoKingdom.instance.currentGame.HasLevelEnded)) // Make sure we ignore this pre-hook if the user left the game after unlocking a gate.
			{
                GameData gameData = SlingoKingdom.instance.currentGame.gameData;
                switch (currencyType)
                {
                    case CurrencyType.COINS:
                        unreportedBalance = gameData.UnreportedCoinsGained;
                        break;
                    case CurrencyType.PREMIUM_GOLD:
                        unreportedBalance = gameData.GoldGained;
                        break;
                    default:
                        break;
                }
            }
            int playerServerBalance = playerData.GetCurrency(currencyType);

            int availableBalance = playerServerBalance + unreportedBalance;

            // Marked powerups are subtracted last: 100 stored coins, 20 unreported and 30 marked
            // give 90. The result can go negative when more is marked than held.
            int powerupsToPurchase = playerData.GetPowerupsToPurchaseCost(currencyType);

            return availableBalance - powerupsToPurchase;
        }

        public int GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData type)
        {
            return playerData.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(type);
        }

        /// <summary>
        /// Get the currently equipped Powerups in this profile, returns a copy
        /// </summary>
        /// <returns>powerups equipped</returns>
        public List<PowerupType> GetPowerupsEquipped()
        {
            return playerData.GetPowerupsEquipped();
        }

        /// <summary>
        /// Set powerups equipped in this profile to a new list of them
        /// </summary>
        /// <param name="powerupsEquipped"></param>
        public void SetPowerupsEquipped(List<PowerupType> powerupsEquipped)
        {
            playerData.SetPowerupsEquipped(powerupsEquipped);
        }

        /// <summary>
        /// Linear scan of the equipped list; a null or empty list counts as not equipped.
        /// </summary>
        public bool IsPowerupEquipped(PowerupType pType)
        {
            List<PowerupType> equipped = GetPowerupsEquipped();
            if ((equipped != null) && (equipped.Count > 0))
            {
                for (int i = 0; i < equipped.Count; i++)
                {
                    if (equipped[i] == pType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void ClearPowerupsUsedInGame()
        {
            playerData.ClearPowerupsUsedInGame();
        }

        public List<PowerupData> GetPowerupsUsedInGame()
        {
            return playerData.GetPowerupsUsedInGame();
        }

        /// <summary>
        /// Get the currently equipped Board Skins in this profile, returns a copy
        /// </summary>
        /// <returns>Ball packs equipped</returns>
        public List<int> GetBallPacksEquipped()
        {
            return playerData.GetBallPacksEquipped();
        }

        /// <summary>
        /// Set Board Skins equipped in this profile to a new list of them
        /// </summary>
        /// <param name="ballPacksEquipped"></param>
        public void SetBallPacksEquipped(List<int> ballPacksEquipped)
        {
            playerData.SetBallPacksEquipped(ballPacksEquipped);
        }

        /// <summary>
        /// Keyed by gift id, so a second assist on the same gift replaces the first friend, while
        /// one friend on two gifts is listed twice.
        /// </summary>
        public void AddFriendAssist(int giftId, string assistingFriendId)
        {
            playerData.assistingFriends[giftId.ToString()] = assistingFriendId;
        }

        public List<string> GetFriendAssists()
        {
            List<string> fbIds = new List<string>();
            if (playerData.assistingFriends == null)
            {
                return fbIds;
            }
            
            // Null ids are skipped and the loop stops once MAX_FRIEND_ASSISTS ids are collected,
            // so at most three come back, in the dictionary's enumeration order. A non-string
            // value makes the cast throw.
            foreach (KeyValuePair<string, object> kvp in playerData.assistingFriends)
            {
                string fbId = (string)kvp.Value;
                if (fbId != null)
                {
                    fbIds.Add(fbId);
                }
                if (fbIds.Count == Player.MAX_FRIEND_ASSISTS)
                {
                    break;
                }
            }
            return fbIds;
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, so any reference to the old one held
        /// elsewhere keeps its entries.
        /// </summary>
        public void ClearFriendAssists()
        {
            playerData.assistingFriends = new Dictionary<string, object>();
        }

        public string SerializeDataToString()
        {
            return playerData.SerializeToString();
        }

        public void ReadDataFromString(string contents)
        {
            if (playerData == null)
            {
                playerData = new PlayerData();
            }

            playerData.ReadFromString(contents);
            // The heart cap is read only while it is still 0, so later loads leave MAX_HEARTS
            // alone even if their maxHearts differs.
            if (MAX_HEARTS == 0)
            {
                object maxHeartsObj = playerData.GetAccountData("maxHearts");
                MAX_HEARTS = maxHeartsObj == null ? MAX_HEARTS_DEFAULT : Convert.ToInt32(maxHeartsObj);
            }
        }

        public void ParseServerData(Dictionary<string, object> data)
        {
            // A null payload is ignored entirely.
            if (data != null)
            {
                playerData.ParseServerData(data);
                if (data.ContainsKey("showInbox"))
                {
                    showInbox = (bool)data["showInbox"];
                }
                // Unlike ReadDataFromString, any payload carrying accountData refreshes the heart
                // cap, so it can change after startup; a payload without maxHearts resets it to 5.
                if (MAX_HEARTS == 0 || data.ContainsKey("accountData"))
                {
                    object maxHeartsObj = playerData.GetAccountData("maxHearts");
                    MAX_HEARTS = maxHeartsObj == null ? MAX_HEARTS_DEFAULT : Convert.ToInt32(maxHeartsObj);
                }
            }
        }

        public void ParseCurrencyData(Dictionary<string, object> data)
        {
            try
            {
                Dictionary<string, object> currency = data["currency"] as Dictionary<string, object>;

                // All four keys must hold numeric values. The first three are read before anything
                // is stored, so a bad HEARTS, COINS or PREMIUM_GOLD entry leaves every balance
                // unchanged. RINGOS is read only after the other three are stored. The exception
                // is swallowed, so callers get no failure signal.
                int hearts = Convert.ToInt32(currency["HEARTS"]);
                int coins = Convert.ToInt32(currency["COINS"]);
                int ringos = Convert.ToInt32(currency["PREMIUM_GOLD"]);

                playerData.SetCurrency(CurrencyType.HEARTS, hearts);
                playerData.SetCurrency(CurrencyType.COINS, coins);
                playerData.SetCurrency(CurrencyType.PREMIUM_GOLD, ringos);
                playerData.SetCurrency(CurrencyType.RINGOS, Convert.ToInt32(currency["RINGOS"]));
            }
            catch (Exception)
            {
            }
        }

        public void SetInventory(Dictionary<string, object> data)
        {
            playerData.SetInventory(data);
        }

        public void ClearInventory()
        {
            playerData.ClearInventoryPowerups();
        }

        public int GetTotalRingosEarned()
        {
            return playerData.GetNumberRingosEarned();
        }

        public int GetProgressBetweenLevels(string beginLevelId, string endLevelId)
        {
            return playerData.GetProgressBetweenLevels(beginLevelId, endLevelId);
        }

        [Obsolete("Being replaced with TimeUtils.PredictedRealTimeSecs().")]
        public long GetServerTime()
        {
            object serverTime = null;
            long serverTimeL;

            // Uses the server time kept in account data when online and nonzero; otherwise it
            // falls back to the device clock as UTC milliseconds since the Unix epoch.
            if (NetworkWrapper.Instance.IsOnline)
            {
                serverTime = playerData.GetAccountData("serverTimeMS");
                if (serverTime != null)
                {
                    // long.Parse throws if the stored value is not an integer string.
                    serverTimeL = long.Parse(serverTime.ToString());
                    
                    if (serverTimeL != 0L)
                        return serverTimeL;
                }
            }

            DateTime then = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            double newTimestamp = (DateTime.Now.ToUniversalTime() - then).TotalMilliseconds;

            return (long)newTimestamp;
        }

        /// <summary>
        /// Set the next heart time based on the server time
        /// </summary>
        /// <param name="time"></param>
        public void SetNextHeartTimeMS(long time)
        {
            playerData.SetEventTimes("NEXT_HEART_TIME", time);
        }

        /// <summary>
        /// Return the next heart time
        /// </summary>
        /// <returns></returns>
        public long GetNextHeartTime()
        {
            object nextHeartTime = playerData.GetEventTimes("NEXT_HEART_TIME");
            if (nextHeartTime == null)
            {
                // Starts the timer on first read as now in milliseconds plus the configured fill
                // interval. The value is stored, so later reads return the same moment until
                // SetNextHeartTimeMS replaces it.
                nextHeartTime = ((TimeUtils.PredictedRealTimeSecs() * 1000L) + (long)DataManager.Instance.GetSlingoConfig().HeartFillIntervalMs);
                playerData.SetEventTimes("NEXT_HEART_TIME", nextHeartTime);
            }
            // Goes through a string so any stored numeric type converts to long.
            return long.Parse(nextHeartTime.ToString());
        }
            
        public bool IsFirstTimeBuyer
        {
            get
            {
                // Any value other than exactly 1, including a missing stat, counts as a first-time
                // buyer; IsFirstTimeBuyerOnCanvas follows the same rule.
                return GetStat(PlayerStatCodes.FIRST_PURCHASE) != "1";
            }
        }

        public bool HasNewPowerUpDialogTutorialsShownInGame
        {
            get
            {
                string result = GetStat("pup.npd.game");
                return result == "1";
            }
        }

        public bool HasNewPowerUpDialogTutorialsShownInMap
        {
            get
            {
                string result = GetStat("pup.npd.map");
                return result == "1";
            }
        }

        public bool IsFirstTimeBuyerOnCanvas
        {
            get
            {
                return GetStat(PlayerStatCodes.FIRST_PURCHASE_CANVAS) != "1";
            }
        }

        public bool ShouldRemoveAdsForLife
        {
            get
            {
                return GetStat(PlayerStatCodes.REMOVE_ADS_FOR_LIFE) == "1";
            }
        }

        public object GetAccountData(string statName)
        {
            return playerData.GetAccountData(statName);
        }

        public string GetStat(string playerStatCode)
        {
            return playerData.GetStat(playerStatCode);
        }

        /// <summary>
        /// Manually sets a player stat, will update with server at next batch processs
        /// </summary>
        /// <param name="playerStatCode"></param>
        /// <param name="value"></param>
        public void SetStat(string playerStatCode, string value)
        {
            // The change is handed to NetworkWrapper first, then the local copy is updated so
            // GetStat returns the new value straight away.
            PlayerStatChange stat = new PlayerStatChange(playerStatCode, value, PlayerStatChangeType.PLAYERSTAT_CHANGE);
            NetworkWrapper.Instance.ChangeStats(new List<PlayerStatChange> {stat}); // Send stat to server
            playerData.SetStat(playerStatCode, value); // Now update locally
        }

        public string GetSessionStat(string key)
        {
            return playerData.GetSessionStat(key);
        }

        public void SetSessionStat(string key, string value)
        {
            playerData.SetSessionStat(key, value);
        }

        public string GetRoundId()
        {
            // A missing or empty round id reads as 0.
            string roundId = GetSessionStat(SessionStatCodes.ROUND_ID);
            if (string.IsNullOrEmpty(roundId))
            {
                roundId = "0";
            }
            return roundId;
        }

        public long GetMapLevelsUpdateStat(int mapId)
        {
            // Builds a per-map stat key, so map 3 gives lvls.updated.m3; SetMapLevelsUpdatedStat
            // writes the same key.
            string stat = string.Format("lvls.updated.m{0}" , mapId);
            string value = GetStat(stat);
            long time = 0;

            // A missing or non-numeric value leaves time at 0.
            if (value != null)
                long.TryParse(value, out time);

            return time;
        }

        public void SetMapLevelsUpdatedStat(int mapId)
        {
            string stat = string.Format("lvls.updated.m{0}" , mapId);
            // Stores the current predicted time in milliseconds, which is what
            // GetMapLevelsUpdateStat parses back.
            long timeSecs = TimeUtils.PredictedRealTimeSecs()*1000L;
            SetStat(stat, timeSecs.ToString());
        }

        public List<PromotionData> GetPromotions()
        {
            return playerData.Promotions;
        }

        public void SetGateReachedTimestampIfEmpty()
        {
            string gateReachedTimestamp = GetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP);

            // Both an empty stat and -1 count as unset. An existing timestamp is never
            // overwritten, so the auto-unlock countdown runs from the first time a gate is
            // reached.
            if (string.IsNullOrEmpty(gateReachedTimestamp) || gateReachedTimestamp == "-1")
            {
                string time = (TimeUtils.PredictedRealTimeSecs() * 1000L).ToString();
                SetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP, time);
            }
        }

        /// <summary>
        /// Same rule as above, but stores the caller's time as formatted by double.ToString.
        /// </summary>
        public void SetGateReachedTimestampIfEmpty(double time)
        {
            string gateReachedTimestamp = GetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP);

            if (string.IsNullOrEmpty(gateReachedTimestamp) || gateReachedTimestamp == "-1")
            {
                string stringTime = time.ToString();
                SetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP, stringTime);
            }
        }

        public long GetMsRemainingBeforeAutoUnlock()
        {
            long now = TimeUtils.PredictedRealTimeSecs() * 1000L;
            string gateReachedTimestamp = GetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP);

            // Returns -1 when no gate timestamp is set; otherwise it returns the milliseconds left
            // until auto-unlock.
            if (string.IsNullOrEmpty(gateReachedTimestamp) || gateReachedTimestamp == "-1")
            {
                return -1;
            }

            long timestamp = long.Parse(GetStat(PlayerStatCodes.GATE_REACHED_TIMESTAMP));

            // The default is 259,200,000 ms unless the server config supplies GATE_AUTO_UNLOCK_MS.
            long triggerTimeMs = 1000L * 60L * 60L * 24L * 3L; // DEFAULT: 3 Days
            if (DataManager.Instance.serverConfig.ContainsKey(ServerConfig.GATE_AUTO_UNLOCK_MS))
            {
                triggerTimeMs = long.Parse(DataManager.Instance.serverConfig[ServerConfig.GATE_AUTO_UNLOCK_MS]);
            }

            // This is how many ms until the timestamp + remaining until trigger time is reached.
            long remainingMs = (timestamp + triggerTimeMs) - now;
            
            // With the default, a gate reached at T when now is T plus one day leaves 172,800,000
            // ms. Past the deadline, the result is floored at 0 rather than going negative.
            if (remainingMs < 0)
            {
                remainingMs = 0;
            }

            return remainingMs;
        }

        /// <summary>
        /// Used to determine if the player has seen the new daily powerup dialog yet in the current 24 hour reset cycle.
        /// </summary>
        /// <returns></returns>
        public bool HasSeenDailyPowerupDialog()
        {
            // 24 * 60 * 60 * 1000 is 86,400,000, which fits in int arithmetic before widening to
            // long.
            long dayInMS = 24 * 60 * 60 * 1000;
            long nowMS = TimeUtils.PredictedRealTimeSecs() * 1000L;

            long timestampMS = 0;
            // A missing or non-numeric stat leaves the timestamp at 0, which is always more than a
            // day in the past.
            long.TryParse(GetStat(PlayerStatCodes.DAILY_REWARD_SHOWN_TIMESTAMP), out timestampMS);

            // True once a full day has passed since the stored shown time, or when no time is
            // stored.
            bool pastDailyRewardShownDeadline = timestampMS + dayInMS <= nowMS;

            return pastDailyRewardShownDeadline;
        }

        /// <summary>
        /// Determines if daily fireworks are unclaimed and available for the player
        /// </summary>
        /// <returns>If there are fireworks available to be claimed</returns>
        public bool AreDailyFireworksUnclaimed()
        {
            double lastDailyReset = Convert.ToDouble(GetStat(PlayerStatCodes.LAST_DAILY_RESET));
            double dailyRewardUsedTimestamp = Convert.ToDouble(GetStat(PlayerStatCodes.DAILY_REWARD_USED_TIMESTAMP));

            // Unclaimed when the last daily reset is at or after the last time the reward was
            // used.
            bool areDailyFireWorksUnclaimed = lastDailyReset >= dailyRewardUsedTimestamp;
            return areDailyFireWorksUnclaimed;
        }

        #region Daily Reward Fireworks Box

        public void SetConsecutiveDays(int days)
        {
            bool sessionChanged = consecutiveDays != days;
            // The in-memory count is updated first because both the max check and the fireworks
            // box refresh read it.
            consecutiveDays = days;

            // client tracks the max to avoid more network traffic.
            if (consecutiveDays > Convert.ToInt32(GetStat(PlayerStatCodes.CONSECUTIVE_DAYS_MAX)) )
            {
                // Writes only when a new maximum is reached. An unset max stat converts to 0, so
                // the first positive day count gets stored.
                SetStat(PlayerStatCodes.CONSECUTIVE_DAYS_MAX, consecutiveDays.ToString());
            }

            // Update the FireworksBox DailyReward contents for the new amount of consecutive days
            FireworksBox.DetermineFireworksInBox(consecutiveDays);
        }

        public int GetConsecutiveDays()
        {
            return consecutiveDays;
        }
        #endregion
    }
}
