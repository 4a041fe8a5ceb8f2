using System.Collections.Generic;
using System.Linq;
using com.pellano.slingo.data;
using com.pellano.slingo.log;
using com.pellano.slingo.player;

namespace com.pellano.slingo.analytics
{
    /// <summary>
    /// The game's analytics front: every game event goes through here. It accepts the events and writes them to the
    /// analytics log channel (the analytics issue sends them on).
    /// </summary>
    public sealed class DrareVanManager
    {
        public enum EconomyEventType
        {
            ECONOMY_TYPE_COINS,
            ECONOMY_TYPE_GOLD
        }

        private static readonly DrareVanManager instance = new DrareVanManager();

        public static DrareVanManager Instance
        {
            get { return instance; }
        }

        /// <summary>Data of the round being played, sent when the round ends.</summary>
        public RoundEndBIData RoundEndBIData { get; private set; }

        private DrareVanManager()
        {
            RoundEndBIData = new RoundEndBIData();
        }

        public void StartSession(SlingoConfig config) { Track("session_start", config.BuildVersion); }

        public void LoadingStartEvent(string scene) { Track("loading_start", scene); }

        public void LoadingFinishEvent(string scene) { Track("loading_finish", scene); }

        public void UiEvent(string name) { Track("ui", name); }

        public void CustomEvent(string kingdom, string phylum, string classId, string family = null, Dictionary<string, string> parameters = null)
        {
            Track("custom", kingdom, phylum, classId, family, parameters);
        }

        public void ErrorEvent(string error, string detail = null) { Track("error", error, detail); }

        public void DevLogEvent(string level, string message) { Track("dev_log", level, message); }

        public void PlayerLevelPlayEvent(string action, int? value = null, Dictionary<string, string> parameters = null)
        {
            Track("level_play", action, value, parameters);
        }

        public void PlayerLevelFunnelEvent(string step, int spins) { Track("level_funnel", step, spins); }

        public void PlayerConnectionChangeEvent(string change, int time, Dictionary<string, string> parameters) { Track("connection", change, time, parameters); }

        public void SocialEvent(string action, string network, Dictionary<string, string> parameters) { Track("social", action, network, parameters); }

        public void GameplayEvent(string name, string action) { Track("gameplay", name, action); }

        public void TutorialEvent(string tutorial, string level, string step, string action) { Track("tutorial", tutorial, level, step, action); }

        public void DispatchEconomyEvent(EconomyEventType type, string source, long amount, Dictionary<string, string> parameters = null)
        {
            Track("economy", type, source, amount, parameters);
        }

        public void DispatchPurchaseEvent(string economyCode, bool firstTime, PurchasableItem product, PurchaseItem item, string token, string receipt, string signature)
        {
            Track("purchase", economyCode, firstTime, product == null ? null : product.Id, item == null ? null : item.storeId);
        }

        public void DispatchRoundStartEvent(Player player, string levelId) { Track("round_start", levelId, player == null ? null : player.UserId); }

        public void DispatchPowerupUsageEvent(string powerup, int count) { Track("powerup_usage", powerup, count); }

        public void DispatchPowerupAddEvent(PowerupType powerup, int count, string source) { Track("powerup_add", powerup, count, source); }

        public void DispatchGraphEvent(FbUserInfo user) { Track("graph", user == null ? null : user.id); }

        public void DispatchFireworksEvent() { Track("daily_fireworks"); }

        public void DispatchAdDisplayEvent(string source, string type, int watched, string reward, int amount)
        {
            Track("ad_display", source, type, watched, reward, amount);
        }

        private void Track(string name, params object[] values)
        {
            BWLogger.Log(BWLogChannels.CHANNEL_GHA_INTERFACE, name + " " + string.Join(" ", values.Select(Format)));
        }

        private static string Format(object value)
        {
            var parameters = value as Dictionary<string, string>;
            if (parameters != null)
            {
                return "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            }
            return value == null ? "-" : value.ToString();
        }
    }
}
