/*
 * Turns game happenings into named analytics events: each public method builds a string-to-string
 * payload with Payload, which drops pairs with empty values, and hands it with an event name to
 * Track. Track copies any extra parameters over that payload, then sends a named event through the
 * Swrve SDK. When the network wrapper, its analytics plugin or the Swrve component is not ready,
 * Track only writes a not-sent line to the analytics log channel and the event is dropped.
 * RoundEndBIData, held by the singleton, is the one piece of state kept between calls and is read
 * when the round end is dispatched.
 */
using System.Collections.Generic;
using System.Linq;
using com.pellano.slingo.data;
using com.pellano.slingo.log;
using com.pellano.slingo.player;

namespace com.pellano.slingo.analytics
{
    /// <summary>
    /// The game's analytics front: every game event goes through here. Each member builds a named event and its payload
    /// from its arguments and sends it through the analytics SDK (Swrve's named events) once the PellaNo analytics plugin
    /// is ready (NetworkWrapper.InitializePellaNoAnalytics) and Swrve runs; before that, or with either turned off by its
    /// tweak, the event is only written to the analytics log channel.
    /// </summary>
    public sealed class DrareVanManager
    {
        public enum EconomyEventType
        {
            ECONOMY_TYPE_COINS,
            ECONOMY_TYPE_GOLD
        }

        /// <summary>
        /// Created by the static field initializer; the private constructor makes this the single
        /// instance.
        /// </summary>
        private static readonly DrareVanManager instance = new DrareVanManager();

        public static DrareVanManager Instance
        {
            get { return instance; }
        }

        /// <summary>Data of the round being played, sent when the round ends (DispatchRoundEndEvent).</summary>
        public RoundEndBIData RoundEndBIData { get; private set; }

        private DrareVanManager()
        {
            // Created once, so the code that fills round-end data during play and
            // DispatchRoundEndEvent share the same object.
            RoundEndBIData = new RoundEndBIData();
        }

        /// <summary>The session starts: the build and the PellaNo analytics ids of the mobile config ("PellaNoAnalytics": {gameId, AndroidAppId}).</summary>
        public void StartSession(SlingoConfig config)
        {
            // The build version starts the payload; if it is null or empty, Payload leaves the key
            // out.
            Dictionary<string, string> payload = Payload("buildVersion", config.BuildVersion);
            object keys;
            // The mobile data may be missing, lack the analytics entry or hold it as another type;
            // in each case the event still goes out, with only the build version.
            if (config.MobileData != null && config.MobileData.TryGetValue(GHAKeys.PELLANO_ANALYTICS, out keys) && keys is Dictionary<string, object>)
            {
                foreach (string key in new[] { GHAKeys.GAME_ID, GHAKeys.ANDROID_APP_ID })
                {
                    object value;
                    // Each id that is present is copied as text; a missing id leaves its key out.
                    if (((Dictionary<string, object>)keys).TryGetValue(key, out value))
                    {
                        payload[key] = value.ToString();
                    }
                }
            }
            Track("session_start", payload);
        }

        public void LoadingStartEvent(string scene) { Track("loading_start", Payload("scene", scene)); }

        public void LoadingFinishEvent(string scene) { Track("loading_finish", Payload("scene", scene)); }

        public void UiEvent(string name) { Track("ui", Payload("element", name)); }

        /// <summary>An Upsight-style custom event: kingdom, phylum, class, family and the parameters.</summary>
        public void CustomEvent(string kingdom, string phylum, string classId, string family = null, Dictionary<string, string> parameters = null)
        {
            // A null family is left out. Parameters can overwrite any of the four fixed keys,
            // because Track applies them last.
            Track("custom", Payload("kingdom", kingdom, "phylum", phylum, "class", classId, "family", family), parameters);
        }

        public void ErrorEvent(string error, string detail = null) { Track("error", Payload("error", error, "detail", detail)); }

        public void DevLogEvent(string level, string message) { Track("dev_log", Payload("level", level, "message", message)); }

        public void PlayerLevelPlayEvent(string action, int? value = null, Dictionary<string, string> parameters = null)
        {
            // A null value sends no value key: ("win", 3) gives {action: win, value: 3}, and
            // ("win") gives {action: win}.
            Track("level_play", Payload("action", action, "value", value == null ? null : value.ToString()), parameters);
        }

        public void PlayerLevelFunnelEvent(string step, int spins) { Track("level_funnel", Payload("step", step, "spins", spins.ToString())); }

        public void PlayerConnectionChangeEvent(string change, int time, Dictionary<string, string> parameters)
        {
            Track("connection", Payload("change", change, "time", time.ToString()), parameters);
        }

        public void SocialEvent(string action, string network, Dictionary<string, string> parameters)
        {
            Track("social", Payload("action", action, "network", network), parameters);
        }

        public void GameplayEvent(string name, string action) { Track("gameplay", Payload("name", name, "action", action)); }

        public void TutorialEvent(string tutorial, string level, string step, string action)
        {
            Track("tutorial", Payload("tutorial", tutorial, "level", level, "step", step, "action", action));
        }

        public void DispatchEconomyEvent(EconomyEventType type, string source, long amount, Dictionary<string, string> parameters = null)
        {
            string currency = type == EconomyEventType.ECONOMY_TYPE_GOLD ? "gold" : "coins";
            // Any type other than gold is reported as coins; the amount goes as text.
            Track("economy", Payload("currency", currency, "source", source, "amount", amount.ToString()), parameters);
        }

        /// <summary>A purchase: its Upsight economy code (PurchaseItem.GetUpsightEconomyEventCode), the store's product and the item bought.</summary>
        public void DispatchPurchaseEvent(string economyCode, bool firstTime, PurchasableItem product, PurchaseItem item, string token, string receipt, string signature)
        {
            // A null item drops store, item, amount and cost, and a null product drops product.
            // The amount is base plus bonus, so 100 + 20 sends 120.
            Track("purchase", Payload("currency", economyCode, "firstTime", firstTime.ToString(), "product", product == null ? null : product.Id,
                "store", item == null ? null : item.storeId, "item", item == null ? null : item.id.ToString(),
                "amount", item == null ? null : (item.baseAmount + item.bonusAmount).ToString(), "cost", item == null ? null : item.cost.ToString(),
                "token", token));
        }

        /// <summary>A round starts: its RoundStartBIData, read from the player before the items bought for it are cleared.</summary>
        public void DispatchRoundStartEvent(Player player, string levelId)
        {
            // Built fresh for each call and not stored; with a null player the lookups are skipped
            // and the data keeps its constructed values.
            RoundStartBIData data = new RoundStartBIData();
            if (player != null)
            {
                data.RoundId = player.GetRoundId();
                ServerLevelData level = player.GetLevelDataViaId(levelId);
                // A replay is a level on which the player already has a positive max score; an
                // unknown level counts as a first play.
                data.IsReplay = level != null && level.maxScore > 0;
                // Items priced in premium gold count as spinners and all others as powerups.
                foreach (PurchaseItem item in player.GetItemsToPurchase())
                {
                    (item.PurchaseCurrencyType == CurrencyType.PREMIUM_GOLD ? data.SpinnersPurchased : data.PowerupsPurchased).Add(item);
                }
            }
            // Spinners are sent as the sum of their base amounts, so two gold items of 5 and 10
            // send 15; powerups go as a comma-joined list of names.
            Track("round_start", Payload("level", levelId, "roundId", data.RoundId, "replay", data.IsReplay.ToString(),
                "spinnersPurchased", data.SpinnersPurchased.Sum(i => i.baseAmount).ToString(),
                "powerupsPurchased", string.Join(",", data.PowerupsPurchased.Select(i => i.name))));
        }

        /// <summary>The round ends: RoundEndBIData as the round filled it.</summary>
        public void DispatchRoundEndEvent(string levelId)
        {
            // Reads the shared round-end object as it stands, so whatever filled it during the
            // round decides every value sent.
            RoundEndBIData data = RoundEndBIData;
            // FinalSpins and PowerupsUsed are flattened to key:value pairs joined by commas, so
            // entries a→1 and b→2 become "a:1,b:2".
            Track("round_end", Payload("level", levelId, "roundId", data.RoundId, "success", data.Success.ToString(), "replay", data.IsReplay.ToString(),
                "score", data.Score.ToString(), "stars", data.Ringos.ToString(), "patternComplete", data.PatternComplete.ToString(),
                "fullCard", data.FullCard.ToString(), "minigame", data.MinigameName, "minigameWon", data.MinigameWon.ToString(),
                "minigameBet", data.MinigameBet.ToString(), "minigameSkip", data.MinigameSkip.ToString(),
                "finalSpins", string.Join(",", data.FinalSpins.Select(p => p.Key + ":" + p.Value)), "goldPromo", data.GoldPromo.ToString(),
                "goldPurchase", data.GoldPurchase.ToString(), "powerupsUsed", string.Join(",", data.PowerupsUsed.Select(p => p.Key + ":" + p.Value)),
                "coinsWon", data.CoinsWon.ToString(), "spinnersWon", data.SpinnersWon.ToString(),
                "rewardedVideoSpins", data.RewardedVideoSpinsEarned.ToString(), "spinsUsed", data.TotalSpinsUsed.ToString(), "nextGoal", data.NextGoal.ToString()));
        }

        public void DispatchPowerupUsageEvent(string powerup, int count) { Track("powerup_usage", Payload("powerup", powerup, "count", count.ToString())); }

        public void DispatchPowerupAddEvent(PowerupType powerup, int count, string source)
        {
            Track("powerup_add", Payload("powerup", powerup.ToString(), "count", count.ToString(), "source", source));
        }

        public void DispatchGraphEvent(FbUserInfo user) { Track("graph", Payload("id", user == null ? null : user.id)); }

        /// <summary>The daily fireworks were shown: the player's consecutive days (PlayerStatCodes.CONSECUTIVE_DAYS).</summary>
        public void DispatchFireworksEvent()
        {
            Player player = DataManager.Instance.GetCurrentPlayer();
            // The stat value is sent as it is; with no current player the key is left out.
            Track("daily_fireworks", Payload("consecutiveDays", player == null ? null : player.GetStat(PlayerStatCodes.CONSECUTIVE_DAYS)));
        }

        public void DispatchAdDisplayEvent(string source, string type, int watched, string reward, int amount)
        {
            Track("ad_display", Payload("source", source, "type", type, "watched", watched.ToString(), "reward", reward, "amount", amount.ToString()));
        }

        /// <summary>
        /// Keys and values alternate. A pair with a null or empty value is skipped, a later
        /// duplicate key overwrites an earlier one, and a trailing key with no value is ignored.
        /// ("a","1","b",null,"c") gives {a: 1}.
        /// </summary>
        private static Dictionary<string, string> Payload(params string[] keysAndValues)
        {
            Dictionary<string, string> payload = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(keysAndValues[i + 1]))
                {
                    payload[keysAndValues[i]] = keysAndValues[i + 1];
                }
            }
            return payload;
        }

        private void Track(string name, Dictionary<string, string> payload, Dictionary<string, string> parameters = null)
        {
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    // Extra parameters overwrite payload keys of the same name and, unlike
                    // Payload, keep empty values.
                    payload[parameter.Key] = parameter.Value;
                }
            }
            // Checked on every event, so an event fired before analytics starts is logged and lost
            // rather than queued.
            if (NetworkWrapper.Instance == null || !NetworkWrapper.Instance.IsPellaNoAnalyticsPluginReady || SwrveComponent.Instance == null)
            {
                BWLogger.Log(BWLogChannels.CHANNEL_GHA_INTERFACE, name + " not sent (analytics not started)");
                return;
            }
            SwrveComponent.Instance.SDK.NamedEvent(name, payload);
        }
    }
}
