using System;
using System.Collections.Generic;
using System.Text;
using Facebook.MiniJSON;
using System.IO;


namespace com.pellano.slingo {
	/// <summary>
	/// Holds server config as string key/value pairs, saved to and loaded from an encrypted file
	/// under persistentDataPath.
	/// </summary>
	public class ServerConfig {

		public static string GATE_AUTO_UNLOCK_MS = "gate.auto.unlock.ms";
		
		/// <summary>
		/// Server Config key to control the refresh interval (in seconds) for the Server Config
		/// </summary>
		public const string SERVER_CONFIG_CADENCE_SECS = "serverconfig.cadence.secs";


		/// <summary>
		/// Server Config key to control the unlock of the Facebook login prompt
		/// Server Config value is a string of concatenated numbers (e.g. 23, 43, 63, 83)
		/// those numbers correspond to the level ids that the FB login prompt will appear
		/// </summary>
		public static string FB_LOGIN_PROMPT_LEVELS = "fb.login.prompt.levels";

		/// <summary>
		/// Server Config key to control the Mystery Box item weighting list
		/// </summary>
		public static string MATRIX_ITEM_WEIGHT = "mysterybox.weights.android";

		/// <summary>
		/// Server Config key to control the list of powerups that will appear on the map
		/// </summary>
		public static string POWERUPS_LEVEL_SELECT = "powerups.level.select";
		
		/// <summary>
		/// Server Config key to control the list of powerups that will appear on the game board
		/// </summary>
		public static string POWERUPS_GAME_DEFAULT = "powerups.game.default";
		
		/// <summary>
		/// Server Config key to control the list of powerups that will be "featured" on mobile
		/// </summary>
		public const string POWERUPS_MOBILE_FEATURED = "powerups.mobile.featured";
		
		/// <summary>
		/// Server Config key to control the enabling of mobile tls web requests
		/// </summary>
		public const string MOBILE_TLS_WEBREQUEST_ENABLED = "mobile.tls.webrequest.enabled";
		
		/// <summary>
		/// Server Config key to control whether elastic logging is enabled.
		/// </summary>
		public const string ELASTIC_LOGGING_ENABLED = "elastic.logging.enabled";

		/// <summary>
		/// Server Config key to control whether purchase transactions should be tracked.
		/// Value should be an integer ranging from 0 to 100; A value of 0 disables tracking and a value of 100 enables tracking.
		/// </summary>
		public const string TRACK_PURCHASE_TRANSACTIONS_ROLLOUT = "trackpurchase.transactions.rollout";

		/// <summary>
		/// Server Config key to control whether experimental server queues should be enabled.
		/// Value should be an integer ranging from 0 to 100; A value of 0 disables the queue and a value of 100 enables the queue.
		/// </summary>
		public const string EXPERIMENTAL_SERVER_QUEUE_ROLLOUT = "experimental.serverqueue.rollout";

		private const string savePath = "data-001.txt";
		private Dictionary<string, string> config = new Dictionary<string,string>();
		
		/// <summary>
		/// Entries are merged over existing keys, and keys absent from the response are kept.
		/// </summary>
		public bool ParseFromServer(Dictionary<string, object> obj) {	
			
			try {
				
				var success = obj["success"].ToString();
				
				// The comparison ignores case, so "True" and "TRUE" also pass.
				if (!String.Equals(success, "true", StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
			
				var configData = obj["configData"] as Dictionary<string, object>;
				
				foreach( KeyValuePair<string, object> entry in configData) {
					if (entry.Value == null) {
						throw new Exception("ServerConfig.ParseFromServer() encountered null value for key:" + entry.Key.ToString() );
					}
					// Booleans are stored lower-case, so True becomes "true" and matches string
					// checks such as MOBILE_TLS_WEBREQUEST_ENABLED == "true".
					config[entry.Key] = entry.Value is bool ? entry.Value.ToString().ToLower() : entry.Value.ToString();
				}
				
				return true;
			}
			catch (KeyNotFoundException) {
			}
			catch (NullReferenceException) {
			}
			
			return false;
		}
		
		/// <summary>
		/// Expects JSON like {"data":[...]} holding PowerupType member names. An unknown name
		/// throws, and a missing key gives an empty list.
		/// </summary>
		public List<PowerupType> GetInGamePowerupTypes() {
			List<PowerupType> powerupTypes = new List<PowerupType>();
			if (config.ContainsKey(POWERUPS_GAME_DEFAULT)) {
				string jsonString = config[POWERUPS_GAME_DEFAULT];
				Dictionary<string, object> dict = Json.Deserialize(jsonString) as Dictionary<string, object>;
				List<object> powerupArray = dict["data"] as List<object>;
				if (!ObjectUtils.IsNull(powerupArray)) {
					foreach(object val in powerupArray) {
						string powerupTypeStr = val.ToString();
						if (Enum.IsDefined(typeof(PowerupType), powerupTypeStr)) {
							PowerupType powerupType = (PowerupType)Enum.Parse(typeof(PowerupType), powerupTypeStr);
							powerupTypes.Add(powerupType);
						}
						else {
							string mesg = "ServerConfig.GetIngamePowerupTypes() - invalid powerupType encountered:" + powerupTypeStr;
							throw new Exception(mesg);
						}
					}
				}
			}
			
			return powerupTypes;
		}

		private void Clear() {
			config.Clear();
		}
		
		public bool ContainsKey(string key) {
			return config.ContainsKey(key);
		}
		
		public string this[string key] {
			get {
				// Throws KeyNotFoundException for an absent key, so check ContainsKey first.
				return config[key];
			}
		}
		
		public T GetValue<T>(string key, T defaultValue)
		{
			// Also applies when only a tweak exists for the key. The server value, or null, is
			// passed to Tweaks.Get.
			if (config.ContainsKey(key) || TelmeVan.Development.MCM.Tweaks.HasTweak(key))	
			{
				try {
					return (T) Convert.ChangeType(TelmeVan.Development.MCM.Tweaks.Get(key, config.ContainsKey(key) ? this[key] : null), typeof(T));
				}
				catch (Exception) {
				}
			}
			return defaultValue;
		}

		private static readonly byte[] saveKey = Encoding.UTF8.GetBytes("SAVE_KEY_PLACEHOLDER");
		
		
		public void LoadFromDisk() {
			try {
				string fullSavePath = Path.Combine(UnityEngine.Application.persistentDataPath, savePath);
				string encryptedText = File.ReadAllText(fullSavePath);
				string savedText = EncryptionUtils.BetterDecryptText(encryptedText, saveKey);
				
				var deserialized = Json.Deserialize(savedText) as Dictionary<string, object>;
				
				// A missing file or failed decrypt throws before this point and leaves the current
				// config in place.
				config = new Dictionary<string, string>();
				
				foreach (KeyValuePair<string, object> entry in deserialized) {
					// Every stored value must be a string; otherwise the cast throws.
					config[entry.Key] = (string)entry.Value;
				}
			}
			catch (Exception) {
			}
		}
		
		public void SaveToDisk() {
			try {
				string serialized = Json.Serialize(config);
				string encryptedText = EncryptionUtils.BetterEncryptText(serialized, saveKey, null);
				string fullSavePath = Path.Combine(UnityEngine.Application.persistentDataPath, savePath);
				// A failed write is ignored, and the in-memory config stays as it is.
				File.WriteAllText(fullSavePath, encryptedText);
			}
			catch (Exception) {
			}
		}
	}
}
