using System.Collections.Generic;
using com.pellano.slingo.events;

// Keeps one PromotionTimer per running or upcoming promotion of the player (Player.GetPromotions()) and turns
// their changes into PROMOTION_START/UPDATE/FINISH events. Listens from its first use (PopupManager.Start in every scene).
public static class PromotionModule
{
  // Events that arrived outside a map scene, shown by HeartsHappyHourModule once a map is loaded.
  public static PromotionStartEvent StoredPromoStartEvent;
  public static PromotionFinishEvent StoredPromoFinishEvent;

  private static Dictionary<PromotionType, PromotionTimer> timers = new Dictionary<PromotionType, PromotionTimer>();

  static PromotionModule()
  {
    EventDispatcher.AddListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
    EventDispatcher.AddListener(SlingoEventType.REQUEST_PROMOTION_STATUS, OnRequestPromotionStatus);
    EventDispatcher.AddListener(SlingoEventType.CHEAT, OnCheat);
  }

  public static bool IsPromotionActive(PromotionType promotionType)
  {
    PromotionTimer timer;
    return timers.TryGetValue(promotionType, out timer) && timer.CurrentState == PromotionState.IN_PROGRESS;
  }

  public static long GetSecondsToEndTime(PromotionType promotionType)
  {
    return IsPromotionActive(promotionType) ? timers[promotionType].SecondsRemaining : 0;
  }

  private static void OnPlayerDataChanged(IEvent evt)
  {
    UpdatePromotions();
  }

  private static void OnRequestPromotionStatus(IEvent evt)
  {
    UpdatePromotions();

    PromotionTimer timer;
    if (timers.TryGetValue(((RequestPromotionStatusEvent)evt).Promotion, out timer))
    {
      timer.BroadcastUpdateEvent();
    }
  }

  // The debug panel's promotion start/end: the server starts (for its minutes) or ends it, and the player data brings it here.
  private static void OnCheat(IEvent evt)
  {
    CheatParams cheat = ((CheatEvent)evt).CheatParams;
    Dictionary<string, object> cheats = new Dictionary<string, object>();
    if (cheat.cheatType == CheatType.PROMOTION_START)
    {
      cheats["startPromotion"] = ((PromotionStartCheatParams)cheat).Promotion.ToString();
      cheats["durationMs"] = ((PromotionStartCheatParams)cheat).DurationMinutes * 60000L;
    }
    else if (cheat.cheatType == CheatType.PROMOTION_END)
    {
      cheats["endPromotion"] = ((PromotionEndCheatParams)cheat).Promotion.ToString();
    }
    else
    {
      return;
    }
    NetworkWrapper.Instance.DevCheats(cheats, success => { if (success) NetworkWrapper.Instance.FetchPlayerData(); });
  }

  // Starts timers for new promotions, updates the known ones and ends those the server no longer lists.
  private static void UpdatePromotions()
  {
    var player = DataManager.Instance.GetCurrentPlayer();
    if (player == null)
    {
      return;
    }

    List<PromotionData> promotions = player.GetPromotions();
    long nowMS = TimeUtils.PredictedRealTimeSecs() * 1000;

    foreach (PromotionType promotionType in new List<PromotionType>(timers.Keys))
    {
      if (!promotions.Exists(p => p.Type == promotionType))
      {
        OnPromotionFinished(promotionType);
      }
    }

    foreach (PromotionData promotion in promotions)
    {
      if (timers.ContainsKey(promotion.Type))
      {
        timers[promotion.Type].Update(promotion);
      }
      else if (promotion.EndTimeMS > nowMS)
      {
        PromotionTimer timer = new PromotionTimer();
        timer.PromotionStartedEvent += OnPromotionStarted;
        timer.PromotionUpdatedEvent += OnPromotionUpdated;
        timer.PromotionFinishedEvent += OnPromotionFinished;
        timers[promotion.Type] = timer;
        timer.Initialize(promotion);
      }
    }
  }

  private static void OnPromotionStarted(PromotionType promotionType, long endTimeMS)
  {
    EventDispatcher.TriggerEvent(new PromotionStartEvent(promotionType, endTimeMS));
  }

  private static void OnPromotionUpdated(PromotionType promotionType, long endTimeMS)
  {
    EventDispatcher.TriggerEvent(new PromotionUpdateEvent(promotionType, endTimeMS));
  }

  // A finished (or withdrawn) promotion is dropped, so asking for its status later does not announce its end again.
  private static void OnPromotionFinished(PromotionType promotionType)
  {
    PromotionTimer timer;
    if (!timers.TryGetValue(promotionType, out timer))
    {
      return;
    }

    timers.Remove(promotionType);
    timer.PromotionStartedEvent -= OnPromotionStarted;
    timer.PromotionUpdatedEvent -= OnPromotionUpdated;
    timer.PromotionFinishedEvent -= OnPromotionFinished;
    timer.Dispose();

    if (timer.CurrentState != PromotionState.UPCOMING)
    {
      EventDispatcher.TriggerEvent(new PromotionFinishEvent(promotionType));
    }
  }
}
