/*
 * Holds everything ConfigParser reads: game data keyed by id or type, and the mobile settings. The
 * constructor creates every collection empty, so parsing can add to them and an unconfigured
 * section is empty rather than null. ParseConfig fills the game data; ParseMobileConfig then
 * overwrites only the settings its JSON names. The lookup helpers return null or 0 for unknown ids
 * instead of throwing.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.data
{
    /// <summary>
    /// The game's configuration: the game config (levels, patterns, reels, scores, powerups, maps, gates; read by
    /// ConfigParser.ParseConfig from Resources/Config/SlingoConfig.json) and the mobile config values (server, ids, urls;
    /// ConfigParser.ParseMobileConfig).
    /// </summary>
    public class SlingoConfig
    {
        public const int COIN_AMOUNT_PER_GIFT = 50;

        public Dictionary<string, LevelData> Levels { get; set; }
        public Dictionary<string, PatternData> Patterns { get; set; }
        public Dictionary<string, List<object>> ReelSets { get; set; }
        public Dictionary<SymbolType, int> SymbolDefaultValues { get; set; }
        public MiniGameConfig MiniGameConfig { get; set; }
        public ScoringData Scores { get; set; }
        public Dictionary<PowerupType, PowerupData> Powerups { get; set; }
        public List<PowerupType> SelectDialogPowerups { get; set; }
        public List<PowerupType> PowerupDisplayPriority { get; set; }
        public Dictionary<int, MapData> MapData { get; set; }
        /// <summary>
        /// Node ids of all maps in the order ParseConfig read them, one map after another, so the
        /// node after a map's last node is the next map's first.
        /// </summary>
        public List<string> MapNodes { get; set; }
        public Dictionary<string, GateData> Gates { get; set; }

        public Dictionary<string, object> MobileData { get; set; }
        public string GameServer { get; set; }
        public string HeartbeatUrl { get; set; }
        public string HeartbeatText { get; set; }
        public long HeartFillIntervalMs { get; set; }
        public string BuildVersion { get; set; }
        public string AdMobId { get; set; }
        public string AdjustId { get; set; }
        public string SupersonicId { get; set; }
        public string CustomerServiceUrl { get; set; }
        public string TermsOfUseUrl { get; set; }
        public string UpdateLink { get; set; }
        public string StartNis { get; set; }
        public string EndNis { get; set; }

        public SlingoConfig()
        {
            Levels = new Dictionary<string, LevelData>();
            Patterns = new Dictionary<string, PatternData>();
            ReelSets = new Dictionary<string, List<object>>();
            SymbolDefaultValues = new Dictionary<SymbolType, int>();
            MiniGameConfig = new MiniGameConfig();
            Scores = new ScoringData();
            Powerups = new Dictionary<PowerupType, PowerupData>();
            SelectDialogPowerups = new List<PowerupType>();
            PowerupDisplayPriority = new List<PowerupType>();
            MapData = new Dictionary<int, MapData>();
            MapNodes = new List<string>();
            Gates = new Dictionary<string, GateData>();
            MobileData = new Dictionary<string, object>();
            // 30 * 60 * 1000 = 1,800,000 ms, thirty minutes, kept unless a config sets
            // HeartFillIntervalMs.
            HeartFillIntervalMs = 30 * 60 * 1000;
        }

        public LevelData getLevelDataById(string levelId)
        {
            // The null check comes first because Dictionary.ContainsKey throws on a null key.
            return levelId != null && Levels.ContainsKey(levelId) ? Levels[levelId] : null;
        }

        public int GetPowerupTypeId(PowerupType type)
        {
            // A powerup missing from the config yields 0.
            return Powerups.ContainsKey(type) ? Powerups[type].TypeId : 0;
        }

        /// <summary>
        /// The map node (level or gate) after the given one on the maps, or null after the last.
        /// </summary>
        public string GetNextMapNodeId(string nodeId)
        {
            int index = MapNodes.IndexOf(nodeId);
            // Example: with nodes L1, L2, G1, the id L2 gives G1, while G1 (the last) or an id not
            // on the maps (IndexOf gives -1) gives null.
            return index >= 0 && index + 1 < MapNodes.Count ? MapNodes[index + 1] : null;
        }
    }
}
