/*
 * Keeps the local player model. ParseServerData stores the server's player dictionary and points
 * accountData, eventTimes and stats at its nested dictionaries, so setters that write through
 * those fields change the same data that SerializeToString later saves. ReadFromString sends a
 * saved string back through ParseServerData and rebuilds the map state, which AddLevelResult and
 * AddGateResult update between saves. Spin and powerup inventories merge entries by id, and the
 * purchase list and the per-game used-powerup tally exist only in memory. Account, event-time and
 * stat lookups work on server data only after ParseServerData has run.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.events;
using Facebook.MiniJSON;
using UnityEngine;

// Slingo's representation of the player.
namespace com.pellano.slingo.data
{
	/// <summary>
	/// String key constants for account and map fields. They are static readonly rather than const,
	/// so their values are read at run time.
	/// </summary>
	public class AccountData
	{
		public static readonly string MAX_MAP_LEVELS = "maxMapLevels";
		public static readonly string CURRENT_MAP_LEVEL = "currentMapLevel";
		public static readonly string CURRENT_MAP = "currentMap";
		public static readonly string LAST_PLAYED_MAP = "lastPlayedMap";
		public static readonly string MAX_HEARTS = "maxHearts";
		public static readonly string LAST_PLAYED_MAP_LEVEL = "lastPlayedMapLevel";
		public static readonly string SERVER_TIME_MS = "serverTimeMS";		
		
	}

	/// <summary>
	/// Each instance describes one player. The constructor leaves accountData, eventTimes and
	/// ballPacksEquipped null, and UserId stays empty until parsed data supplies an id.
	/// </summary>
	public class PlayerData
	{
		//Dictionary<string, object> of all the server provided player fields
		private Dictionary<string, object> playerData;
		//Dictionary with all the account info that typically gets stuffed into the playerData.{fieldName}
		private Dictionary<string, object> accountData = null;
		//Dictionary with all the current revealed times for events.
		private Dictionary<string, object> eventTimes = null;
		//Dictionary with the player's game stats
		

		private Dictionary<string, object> stats;
		/// <summary>
		/// Rebuilt on each ParseServerData whose data has a promotions key; otherwise the previous
		/// list stays.
		/// </summary>
		public List<PromotionData> Promotions = null;
		//Dictionary<string, object> with per-session game stats
		private Dictionary<string, object> sessionStats;
		//List of spins owned by the player
		private List<InventorySpinData> spinInventory;
		
		/// <summary>
		/// Owned powerups, with one entry per TypeId; AddInventoryPowerUp merges quantities into
		/// these entries.
		/// </summary>
		private List<PowerupData> powerupInventory;
		/// <summary>
		/// Tally of powerups used in the current game, keyed by TypeId; UsePowerup grows it and
		/// ClearPowerupsUsedInGame resets it.
		/// </summary>
		private List<PowerupData> powerupsUsedInGame;

		//List of items to purchase.
		private List<PurchaseItem> itemsToPurchase;
		//List of powerups equipped
		private List<PowerupType> powerupsEquipped;
		//List of ballpacks equipped
		private List<int> ballPacksEquipped;
		// Server map state data parsed from server and stored here once retrieved.
		private ServerMapStateData mapState;

		public PlayerData()
		{
			playerData = new Dictionary<string, object>();
			stats = new Dictionary<string, object>();
			Promotions = new List<PromotionData>();
			sessionStats = new Dictionary<string, object>();
			mapState = new ServerMapStateData();
			assistingFriends = new Dictionary<string,object>();
			spinInventory = new List<InventorySpinData>();
			powerupInventory = new List<PowerupData>();
			itemsToPurchase = new List<PurchaseItem>();
			powerupsUsedInGame = new List<PowerupData>();
			powerupsEquipped = new List<PowerupType>();
			UserId = string.Empty;
		}
		public Dictionary<string, object> assistingFriends{
			get;set;
		}
		public string UserId{ get; private set; }

		/// <summary>
		/// Finds the level by id or appends a new one, then keeps the best stars and score seen and
		/// counts one more play. For example, a stored maxStars of 2 and a result of 3 Ringos give
		/// 3, and a later result of 1 leaves it at 3.
		/// </summary>
		public void AddLevelResult(LevelResult result)
		{
			// Attempt to find an existing level
			ServerLevelData levelInfo = mapState.levelData.Find(x => x.id == result.Id);
			
			if(levelInfo == null)
			{
				levelInfo = new ServerLevelData();
				mapState.levelData.Add(levelInfo);
			}
			
			levelInfo.id = result.Id;
			//only unlocked levels are sent to the player
			levelInfo.locked = false;
			levelInfo.maxStars = Math.Max(levelInfo.maxStars, result.Ringos);
			levelInfo.maxScore = Math.Max(levelInfo.maxScore, result.Points);
			levelInfo.playCount += 1;
			
		}

		/// <summary>
		/// Unlike levels, a gate takes every field from the newest result, overwriting lock state,
		/// unlock date and metadata. Convert.ToInt32 throws if mapId cannot be converted.
		/// </summary>
		public void AddGateResult(GateResult result)
		{
			// Attempt to find an existing gate
			ServerGateData gateInfo = mapState.gateData.Find(x => x.id == result.id);
			
			if(gateInfo == null)
			{
				gateInfo = new ServerGateData();
				mapState.gateData.Add(gateInfo);
			}

			gateInfo.id = result.id;
			gateInfo.mapId = Convert.ToInt32(result.mapId);
			gateInfo.locked = result.locked;
			gateInfo.unlockDate = result.unlockDate;
			gateInfo.metaData = result.metaData;
		}
		
		public void AddItemToPurchase(PurchaseItem item)
		{
			itemsToPurchase.Add(item);
		}
		/// <summary>
		/// Removes only the first equal entry, so an item added twice needs two calls.
		/// </summary>
		public void RemoveItemToPurchase(PurchaseItem item){
			if(itemsToPurchase.Contains(item))
			{
				itemsToPurchase.Remove(item);
			}
		}

		/// <summary>
		/// Assigns a new list instead of clearing the old one, so a list returned earlier by
		/// GetItemsToPurchase keeps its contents.
		/// </summary>
		public void ClearItemsToPurchase()
		{
			if(itemsToPurchase.Count > 0)
			{
				itemsToPurchase = new List<PurchaseItem>();
			}
		}

		/// <summary>
		/// Returns the live list, so a caller's changes alter the pending purchases until
		/// ClearItemsToPurchase assigns a new list.
		/// </summary>
		public List<PurchaseItem> GetItemsToPurchase()
		{
			return itemsToPurchase;
		}

		/// <summary>
		/// Merges by Id. An entry with Id 5 and Quantity 2, plus a new one with Id 5 and Quantity
		/// 3, leaves one entry with Quantity 5. A new Id is stored as the passed object itself.
		/// </summary>
		public void AddInventorySpin(InventorySpinData newInventorySpin)
		{
			bool addedToWallet = false;
			InventorySpinData spinAlreadyInInventory = spinInventory.Find(x => x.Id == newInventorySpin.Id);
			if(spinAlreadyInInventory != null)
			{
				spinAlreadyInInventory.Quantity += newInventorySpin.Quantity;
				addedToWallet = true;
			}

			if(!addedToWallet){
				spinInventory.Add(newInventorySpin);
			}
		}

		/// <summary>
		/// Returns null when no spin with that Id exists.
		/// </summary>
		public InventorySpinData GetSpinFromInventory(int id)
		{
			InventorySpinData spinFound = null;
			spinFound = spinInventory.Find(x => x.Id == id);
			return spinFound;
		}

		/// <summary>
		/// Uses the same merge rule as spins, but keyed by TypeId instead of Id.
		/// </summary>
		public void AddInventoryPowerUp(PowerupData newPowerupData)
		{
			bool addedToWallet = false;
			PowerupData powerupAlreadyInInventory = powerupInventory.Find(x => x.TypeId == newPowerupData.TypeId);
			if(powerupAlreadyInInventory != null)
			{
				powerupAlreadyInInventory.Quantity += newPowerupData.Quantity;
				addedToWallet = true;
			}
			
			if(!addedToWallet){
				powerupInventory.Add(newPowerupData);
			}
		}

		public void ClearInventoryPowerups()
		{
			powerupInventory = new List<PowerupData>();
		}

		/// <summary>
		/// Returns null when no owned powerup has that TypeId.
		/// </summary>
		public PowerupData GetPowerupFromInventory(int powerupId)
		{
			var foundPowerup = powerupInventory.Find(x => x.TypeId == powerupId);
			return foundPowerup;
		}

		/// <summary>
		/// Adds the owned Quantity for the TypeId to one for each pending item from
		/// power_up_store_default whose description parses to the same PowerupType. Owning 2 with
		/// two such items pending gives 4. A description that names no PowerupType makes Enum.Parse
		/// throw ArgumentException, which is logged, and the item is skipped.
		/// </summary>
		public int GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData powerupType)
		{ 
			//get powerup from inventory
			var inventoryPowerup = GetPowerupFromInventory(powerupType.TypeId);
			int instanceCount = 0;
			if (inventoryPowerup != null)
			{
				instanceCount = inventoryPowerup.Quantity;
			}
			//get powerup from pending purchases
			var powerupsMarkedForPurchase = GetItemsToPurchase();
			foreach (PurchaseItem purchaseItem in powerupsMarkedForPurchase)
			{
				try
				{
					var itemPowerType = (PowerupType)Enum.Parse(typeof(PowerupType), purchaseItem.description);
					//if desired type is marked for purchase
					if (purchaseItem.storeId == "power_up_store_default" && itemPowerType == powerupType.Type)
					{
						instanceCount++;
					}
				}
				catch (ArgumentException e)
				{
					// logs an error if a non-mapped descriptor is found
					Debug.LogError(e.Message);
				}
			}
			
			return instanceCount;
		}

		/// <summary>
		/// Sums the cost of every pending item, from any store, whose currency string equals the
		/// enum name. Items costing 10 and 25 in that currency give 35.
		/// </summary>
		public int GetPowerupsToPurchaseCost(CurrencyType currencyType)
		{
			string currencyString = currencyType.ToString();
			int cost = 0;
			foreach(PurchaseItem item in itemsToPurchase)
			{
				if(item.costCurrencyType == currencyString)
				{
					cost += Convert.ToInt32(item.cost);
				}
			}
			return cost;
		}

		public void ClearPowerupsUsedInGame()
		{
			powerupsUsedInGame = new List<PowerupData>();
		}

		public List<PowerupData> GetPowerupsUsedInGame()
		{
			return powerupsUsedInGame;
		}

		/// <summary>
		/// Takes one from the inventory first, then adds one to the in-game tally.
		/// </summary>
		public void UsePowerup(int powerupType)
		{
			DecrementPowerupInstances(powerupType);
			RecordPowerupUse(powerupType);
		}

		/// <summary>
		/// New tally entries are created with PUP_NONE and a null unlock level, so only TypeId and
		/// Quantity identify them.
		/// </summary>
		private void RecordPowerupUse(int powerupType)
		{
			var powerup = powerupsUsedInGame.Find(x => x.TypeId == powerupType);
			if (powerup != null)
			{
				powerup.Quantity += 1;
			}
			else
			{
				var usedPowerup = new PowerupData(PowerupType.PUP_NONE, powerupType, 1, null,
				                                  PowerupUnlockType.NoUnlock);
				powerupsUsedInGame.Add(usedPowerup);
			}
		}

		/// <summary>
		/// There is no lower bound, so Quantity can drop below zero; an id that is not owned
		/// changes nothing.
		/// </summary>
		public void DecrementPowerupInstances(int powerupId)
		{
			var powerup = GetPowerupFromInventory(powerupId);
			if (powerup != null)
			{
				powerup.Quantity -= 1;
			}
		}

		public ServerLevelData GetLevelDataViaId(string levelId)
		{
			return mapState.GetLevelDataViaLevelId(levelId);
		}

		public ServerGateData GetGateDataViaId(string gateId)
		{
			return mapState.GetGateData(gateId);
		}

		/// <summary>
		/// Writes playerData and mapState. mapState holds currentLevel, lastLevelPlayed, a
		/// levelData list, the levels lists under their keys, and a gateData list. playerData is
		/// the raw server dictionary, including values written into it by the account, stat,
		/// event-time and currency setters. The in-memory purchase list, spin list, session stats
		/// and used-powerup tally are not written.
		/// </summary>
		public string SerializeToString()
		{
			Dictionary<string, object> serializedValues = new Dictionary<string, object>();
			serializedValues.Add("playerData", playerData);
			
			Dictionary<string, object> serializedStateData = new Dictionary<string, object>();
			serializedStateData["currentLevel"] = mapState.currentLevel;
			serializedStateData["lastLevelPlayed"] = mapState.lastLevelPlayed;
			
			serializedStateData["levelData"] = new List<object>();
			foreach (ServerLevelData level in mapState.levelData)
			{
				((List<object>)serializedStateData["levelData"]).Add(level.ToDictionary());
			}
			
			Dictionary<string, object> serializedLevels = new Dictionary<string, object>();
			foreach (KeyValuePair<string, List<ServerLevelData>> entry in mapState.levels)
			{
				List<object> levelEntry = new List<object>();
				List<ServerLevelData> levels = entry.Value;
				int i, count;
				for (i = 0, count = levels.Count; i < count; ++i)
				{
					levelEntry.Add(levels[i].ToDictionary());
				}
				serializedLevels.Add(entry.Key, levelEntry);
			}
			
			serializedStateData["levels"] = serializedLevels;
			
			serializedStateData["gateData"] = new List<object>();
			foreach (ServerGateData gate in mapState.gateData)
			{
				((List<object>)serializedStateData["gateData"]).Add(gate.ToDictionary());
			}
			
			serializedValues.Add("mapState", serializedStateData);
			
			return Json.Serialize(serializedValues);
		}

		/// <summary>
		/// Reverses SerializeToString. playerData goes through ParseServerData, which also fires
		/// the inventory event when an inventory key is present, and ServerMapStateData's
		/// constructor rebuilds mapState. If either key is missing, that part is left as it was.
		/// </summary>
		public void ReadFromString(string contents)
		{
			Dictionary<string,object> parsedJson = (Dictionary<string,object>)Json.Deserialize(contents);
			
			if(parsedJson.ContainsKey("playerData"))
				ParseServerData((Dictionary<string, object>)parsedJson["playerData"]);
			
			if(parsedJson.ContainsKey("mapState"))
				mapState = new ServerMapStateData((Dictionary<string, object>)parsedJson["mapState"]);
		}

		/// <summary>
		/// Returns null until ParseServerData finds an eventTimes dictionary, and for any event
		/// name not in it.
		/// </summary>
		public object GetEventTimes(string gameEvent)
		{
			if(eventTimes != null && eventTimes.ContainsKey(gameEvent))
			{
				return eventTimes[gameEvent];
			}
			return null;
		}

		/// <summary>
		/// Creates the event-time dictionary only when accountData has an eventTimes key set to
		/// null. It stores the new dictionary inside accountData so it gets serialized. If
		/// eventTimes is still null afterwards, the value is dropped.
		/// </summary>
		public void SetEventTimes(string statName, object val)
		{
			if(playerData.ContainsKey("accountData") && accountData.ContainsKey("eventTimes") && accountData["eventTimes"] == null)
			{
				accountData["eventTimes"] = new Dictionary<string, object>();
				eventTimes = accountData["eventTimes"] as Dictionary<string, object>;
			}
			
			if(eventTimes != null)
			{
				eventTimes[statName] = val;
			}
		}

		/// <summary>
		/// Checks the accountData sub-dictionary first, then top-level playerData, and returns null
		/// if neither has the key. It relies on accountData being set whenever playerData contains
		/// an accountData key, which ParseServerData ensures.
		/// </summary>
		public object GetAccountData(string statName)
		{
			if(playerData.ContainsKey("accountData") && accountData.ContainsKey(statName))
				return accountData[statName];
			else if(playerData.ContainsKey(statName))
				return playerData[statName];
			else
				return null;
		}

		/// <summary>
		/// Writes into accountData only for keys it already has. Any other key is added to or
		/// overwritten in top-level playerData, where GetAccountData also finds it.
		/// </summary>
		public void SetAccountData(string statName, object val)
		{
			if(playerData.ContainsKey("accountData") && accountData.ContainsKey(statName))
			{
				(playerData["accountData"] as Dictionary<string, object>)[statName] = val;
			}
			else if(!playerData.ContainsKey(statName))
			{
				playerData.Add(statName,val);
			}
			else
			{
				playerData[statName] = val;
			}
		}

		/// <summary>
		/// A missing code gives null; because of the cast, a stored value that is not a string
		/// throws InvalidCastException.
		/// </summary>
		public string GetStat(string playerStatCode)
		{
			if(stats.ContainsKey(playerStatCode))
				return (string)stats[playerStatCode];
			else
				return null;
		}
		
		/// <summary>
		/// After ParseServerData, stats and playerData's stats entry are the same dictionary, so
		/// the second write repeats the first. Before that, only the local stats dictionary
		/// changes.
		/// </summary>
		public void SetStat(string playerStatCode, string value)
		{
			stats[playerStatCode] = value;
			
			if(playerData.ContainsKey("stats") && playerData["stats"] != null)
				(playerData["stats"] as Dictionary<string, object>)[playerStatCode] = value;
		}
		
		/// <summary>
		/// Session stats exist only in memory; they are never serialized or parsed.
		/// </summary>
		public string GetSessionStat(string key)
		{
			string val = null;
			
			if(sessionStats.ContainsKey(key))
				val = (string)sessionStats[key];
			
			return val;
		}

		public void SetSessionStat(string key, string value)
		{
			sessionStats[key] = value;
		}

		public List<PowerupType> GetPowerupsEquipped()
		{
			return powerupsEquipped;
		}

		/// <summary>
		/// Stores the caller's list itself, not a copy.
		/// </summary>
		public void SetPowerupsEquipped(List<PowerupType> powerupsEquipped)
		{
			this.powerupsEquipped = powerupsEquipped;
		}

		/// <summary>
		/// Returns null until SetBallPacksEquipped is called, because the constructor does not
		/// create this list.
		/// </summary>
		public List<int> GetBallPacksEquipped()
		{
			return ballPacksEquipped;
		}

		public void SetBallPacksEquipped(List<int> ballPacksEquipped)
		{
			this.ballPacksEquipped = ballPacksEquipped;
		}

		public ServerMapStateData GetMapStateData()
		{
			return mapState;
		}

		public void SetMapStateData(ServerMapStateData value)
		{
			mapState = value;
		}
		
		/// <summary>
		/// Keys are enum names. A missing currency dictionary or entry gives 0, and Convert.ToInt32
		/// accepts the boxed numeric type the parsed JSON holds.
		/// </summary>
		public int GetCurrency(CurrencyType type){
			if(playerData.ContainsKey("currency"))
			{
				var currencyDictionary = (Dictionary<string, object>)playerData["currency"];
				string currencyType = type.ToString();
				if(currencyDictionary.ContainsKey(currencyType ))
				{		
					return Convert.ToInt32(currencyDictionary[currencyType]);
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Only overwrites an existing entry; if there is no currency dictionary or no entry for
		/// this type, nothing changes.
		/// </summary>
		public void SetCurrency(CurrencyType type, int value){
			var currencyDictionary = playerData.ContainsKey("currency") ? (Dictionary<string, object>)playerData["currency"] : null;
			string currencyType = type.ToString();
			if(currencyDictionary != null && currencyDictionary.ContainsKey(currencyType ))
			{		
				currencyDictionary[currencyType] = value;
			}
		}

		/// <summary>
		/// The dictionary must have an inventory key, because SetExtraPlayerData indexes that key
		/// directly.
		/// </summary>
		public void SetInventory(Dictionary<string, object> data)
		{
			SetExtraPlayerData(data);
		}

		// Decodes the server provided player channel. This is typically provided during channel join or if the local
		// player data object is outdated and new player data is received.
		// Parses currency out of the playerData.{currency}, and keeps track of the accountData.{accountFields} and stats.
		public void ParseServerData(Dictionary<string, object> data)
		{
			// The new dictionary replaces the old one and is kept by reference. accountData,
			// eventTimes, stats and Promotions are reassigned only when their keys exist;
			// otherwise they still point at the previous data.
			playerData = data;

			string currencyStr = String.Empty;
			foreach(KeyValuePair<string, object> kvp in playerData.TryGetValue<Dictionary<string,object>>("currency"))
				currencyStr += String.Format("<i>{0}</i>: {1}, ", kvp.Key, kvp.Value.ToString());
			
			if(playerData.ContainsKey("id"))
			{
				UserId = playerData["id"].ToString();
			}
			
			if(playerData.ContainsKey("accountData"))
			{
				accountData = (Dictionary<string, object>)playerData["accountData"];
			}
			
			if(accountData != null && accountData.ContainsKey("eventTimes"))
			{
				eventTimes = (Dictionary<string, object>)accountData["eventTimes"];
			}
			
			if(playerData.ContainsKey("stats"))
			{
				stats = (Dictionary<string, object>)playerData["stats"];

			}

			if(playerData.ContainsKey("promotions"))
			{
				var promotionsList = playerData["promotions"] as List<object>;
				Promotions = ParsePromotions(promotionsList);
			}

			// Inventory parsing runs last, after the fields above are set.
			if(data.ContainsKey("inventory")){
				SetExtraPlayerData(data);
			}
		}

		private List<PromotionData> ParsePromotions(List<object> promotionsList)
		{
			var result = new List<PromotionData>();
			// Every promotions element must be a dictionary, or the foreach cast throws.
			foreach(Dictionary<string, object> promoData in promotionsList)
			{
				result.Add(new PromotionData(promoData));
			}
			return result;
		}

		private void SetExtraPlayerData(Dictionary<string, object> data)
		{
			// Listeners get the inventory before the spin and friend data below are rebuilt.
			EventDispatcher.TriggerEvent(new InventoryUpdatedExternalEvent(data.TryGetValue<Dictionary<string, object>>("inventory")));
			
			// Only the UNLOCK and EXTRA_SPIN sections are read here; other sections, such as
			// POWER_UP, stay in the raw data.
			foreach(KeyValuePair<string, object> kvp in (Dictionary<string, object>)data["inventory"])
			{
				switch (kvp.Key)
				{
					// Maps each unlock item id to its sender. The sender comes from an attributes
					// dictionary, or else from metadata stored as a JSON string. Entries are added
					// or overwritten but never removed.
					case "UNLOCK":
					{
						var items = (List<object>)kvp.Value;
						if (items != null)
						{
							for (int i = 0; i < items.Count; i++)
							{
								var item = (Dictionary<string, object>)items[i];
								if (item.ContainsKey("attributes"))
								{
									var attributes = item["attributes"] as Dictionary<string, object>;
									if (attributes.ContainsKey("sender"))
									{
										assistingFriends[item["id"].ToString()] = attributes["sender"].ToString();
									}
								}
								else if (item.ContainsKey("metadata"))
								{
									var metadataDict = (Dictionary<string, object>)Json.Deserialize(item["metadata"].ToString());
									if (metadataDict.ContainsKey("sender"))
									{
										assistingFriends[item["id"].ToString()] = metadataDict["sender"].ToString();
									}
								}
							}
						}
						break;
					}
					case "EXTRA_SPIN":
					{
						InventorySpinData InventorySpin;
						
						// The spin list is rebuilt from scratch. Adding through AddInventorySpin
						// sums entries with the same itemType, so amounts 1 and 2 for itemType 3
						// become one spin with Quantity 3.
						spinInventory = new List<InventorySpinData>();
						var extraSpinsData = (List<object>)kvp.Value;
						if (extraSpinsData != null)
						{
							for (int i = 0; i < extraSpinsData.Count; i++)
							{
								var spinData = (Dictionary<string, object>)extraSpinsData[i];
								InventorySpin = new InventorySpinData();
								InventorySpin.Quantity = Convert.ToInt32(spinData["amount"]);
								InventorySpin.Id = Convert.ToInt32(spinData["itemType"]);
								AddInventorySpin(InventorySpin);
							}
						}
						break;
					}
                }
			}
		}
		
		/// <summary>
		/// Copies only the POWER_UP entry of the given dictionary into the stored inventory, so the
		/// next SerializeToString includes it.
		/// </summary>
		public void WritePowerups(Dictionary<string,object> powerupInventory)
		{
			Dictionary<string,object> inventory = playerData.TryGetValue<Dictionary<string,object>>("inventory");
			inventory["POWER_UP"] = powerupInventory["POWER_UP"];
		}

		private void ClearSpinInventory() { }

		/// <summary>
		/// Delegates to the map state's total of stars across its levels.
		/// </summary>
		public int GetNumberRingosEarned()
		{
			return mapState.GetTotalStarsFromAllLevels();
		}

		/// <summary>
		/// Level ids are "L" plus a number. For L3 to L5, numLevels starts at 3; entries L5, L4 and
		/// L3 with 2, 3 and 1 stars give 6, and the scan stops once three matches are counted.
		/// Levels are scanned from the end, ids without an L are skipped, and a remainder that is
		/// not a number makes Convert.ToInt32 throw FormatException.
		/// </summary>
		public int GetProgressBetweenLevels(string beginLevelId, string endLevelId)
		{
			List<ServerLevelData> levels = mapState.levelData;
			int start = Convert.ToInt32(beginLevelId.TrimStart(new char[]{'L'}));
			int end = Convert.ToInt32(endLevelId.TrimStart(new char[]{'L'}));
			int numLevels = end - start + 1;
			int ret = 0;

			for(int i = levels.Count; i-- > 0;)
			{
				string levelId = levels[i].id;
				if(string.IsNullOrEmpty(levelId) || !levelId.Contains("L"))
					continue;
				int currLevelNum = Convert.ToInt32(levelId.TrimStart(new char[]{'L'}));

				if(currLevelNum >= start && currLevelNum <= end)
				{
					ret += levels[i].maxStars;
					numLevels--;
				}
				if(numLevels == 0)
					break;
			}
			return ret;
		}
	}
}
