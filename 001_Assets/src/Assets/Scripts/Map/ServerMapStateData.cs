/*
 * Holds map progress state parsed from a dictionary: the current and last played level ids, a flat
 * list of level records, per-map level lists keyed by map id, and gate records. The parsing
 * constructor fills each collection from its key and leaves it empty when the key is missing.
 * Lookups by id either find a stored record or create, store and return a bare one, so they never
 * return null. Gate unlock costs are read lazily from the server config on the first request and
 * then kept on the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using com.pellano.slingo;

public class ServerMapStateData 
{
    // Temp server data
    public string currentLevel;
    public string lastLevelPlayed;
    public List<ServerLevelData> levelData;
    /// <summary>
    /// Level lists keyed by map id string; keys that parse as integers also feed MaxMapId.
    /// </summary>
    public Dictionary<string, List<ServerLevelData>> levels;
    public List<ServerGateData> gateData;
    /// <summary>
    /// Null until the first GetGateUnlockCost call loads it from the server config.
    /// </summary>
    private Dictionary<string, object> GateUnlockRingoCosts;
    /// <summary>
    /// Creates empty state with no levels or gates.
    /// </summary>
    public ServerMapStateData()
    {
        currentLevel = string.Empty;
        lastLevelPlayed = string.Empty;
        levels = new Dictionary<string,List<ServerLevelData>>();
        levelData = new List<ServerLevelData>();
        gateData = new List<ServerGateData>();
        MaxMapId = 1;
    }
    
    /// <summary>
    /// A missing key leaves the matching field empty. Present values are cast directly, so a value
    /// of the wrong type throws InvalidCastException.
    /// </summary>
    public ServerMapStateData(Dictionary<string, object> data)
    {
        if (data.ContainsKey("currentLevel"))
        {
            currentLevel = (string)data["currentLevel"];
        }
        else
        {
            currentLevel = string.Empty;
        }

        if (data.ContainsKey("lastLevelPlayed"))
        {
            lastLevelPlayed = (string)data["lastLevelPlayed"];
        }
        else
        {
            lastLevelPlayed = string.Empty;
        }

        levelData = new List<ServerLevelData>();
        if (data.ContainsKey("levelData"))
        {
            List<object> objectList = (List<object>)data["levelData"];

            foreach (object item in objectList)
            {
                Dictionary<string, object> userData = (Dictionary<string, object>)item;
                ServerLevelData serverLevelData = new ServerLevelData(userData);
                levelData.Add(serverLevelData);                
            }
        }

        levels = new Dictionary<string, List<ServerLevelData>>();
        if (data.ContainsKey("levels"))
        {
            Dictionary<string, object> levelsDict = data["levels"] as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in levelsDict)
            {
                List<ServerLevelData> serverLevels = new List<ServerLevelData>();
                List<object> subLevelsList = (List<object>)kvp.Value;
                int subLevelCount = subLevelsList.Count;
                for (int i = 0; i < subLevelCount; i++)
                {
                    ServerLevelData serverLevelData = new ServerLevelData(subLevelsList[i] as Dictionary<string, object>);    
                    serverLevels.Add(serverLevelData);                    
                }
                // Add would throw on a repeated key, but the keys come from a dictionary and so
                // are unique.
                levels.Add(kvp.Key, serverLevels);
                int mapId;
                if(int.TryParse(kvp.Key, out mapId))
                {
                    if (mapId > MaxMapId)
                        MaxMapId = mapId;
                }
            }
        }

        gateData = new List<ServerGateData>();
        if (data.ContainsKey("gateData"))
        {
            List<object> objectList = (List<object>)data["gateData"];

            foreach (object item in objectList)
            {
                Dictionary<string, object> gateDataEntry = (Dictionary<string, object>)item;
                gateData.Add(new ServerGateData(gateDataEntry));
            }
        }
    }

    /// <summary>
    /// The getter recomputes from the keys of levels on every read. Each key that parses as an int
    /// is compared and the largest wins; for example, keys "1", "4" and "event" give 4. With no
    /// numeric key the result is 0.
    /// </summary>
    public int MaxMapId
    {
        get
        {
            int result = 0;
            foreach (string mapId in levels.Keys)
            {
                int id = 0;
                if (int.TryParse(mapId, out id))
                {
                    if (id > result)
                        result = id;
                }
            }
            return result;
        }

        private set { maxMapId = value; }
    }

    private int maxMapId;

    /// <summary>
    /// Reads the GATE_UNLOCK_RINGO_COST entry as a JSON string, passing string.Empty as the default
    /// argument, and deserializes it into a gate-id-to-cost dictionary; DataManager.Instance must
    /// be ready before this runs.
    /// </summary>
    private void InitializeGateUnlockCosts()
    {
        ServerConfig serverConfig = DataManager.Instance.serverConfig;
        string unlockCostJSON = serverConfig.GetValue<string>(ServerConfigEnum.GATE_UNLOCK_RINGO_COST.ToString(), string.Empty);
        GateUnlockRingoCosts = Json.Deserialize(unlockCostJSON) as Dictionary<string, object>;
    }
    
    /// <summary>
    /// Loads the cost table on first use, then looks up the gate id with 30 passed as the fallback
    /// value.
    /// </summary>
    public int GetGateUnlockCost(string gateId)
    {
        if (GateUnlockRingoCosts == null)
        {
            InitializeGateUnlockCosts();
        }


        return GateUnlockRingoCosts.TryGetValue<int>(gateId, 30);
    }

    /// <summary>
    /// Returns the stored record with a matching id. If there is none, a record holding only the id
    /// is built, appended to gateData and returned, so later calls for that id get the same
    /// instance.
    /// </summary>
    public ServerGateData GetGateData(string gateId)
    {
        ServerGateData gateData = this.gateData.Find(x => x.id == gateId);
        if (gateData == null)
        {
            Dictionary<string, object> gateDataTempRec = new Dictionary<string, object>();
            gateDataTempRec.Add("id", gateId);
            ServerGateData gateTempRec = new ServerGateData(gateDataTempRec);
            this.gateData.Add(gateTempRec);
            gateData = gateTempRec;
        }
        return gateData;
    }

    /// <summary>
    /// Uses the same find-or-create pattern as GetGateData, but over the flat levelData list; it
    /// never searches the per-map levels dictionary.
    /// </summary>
    public ServerLevelData GetLevelDataViaLevelId(string levelId)
    {
        ServerLevelData levelData = this.levelData.Find(x => x.id == levelId);
        if (levelData == null)
        {
            Dictionary<string, object> levelDataTempRec = new Dictionary<string, object>();
            levelDataTempRec.Add("id", levelId);
            ServerLevelData levelTempRec = new ServerLevelData(levelDataTempRec);
            this.levelData.Add(levelTempRec);
            levelData = levelTempRec;
        }
        return levelData;
    }

    /// <summary>
    /// Sums maxStars over the flat levelData list only, so records created by
    /// GetLevelDataViaLevelId are counted too; an empty list gives 0.
    /// </summary>
    public int GetTotalStarsFromAllLevels()
    {
        int result = 0;
        foreach (ServerLevelData level in this.levelData)
        {
            result += level.maxStars;
        }

        return result;
    }
}
