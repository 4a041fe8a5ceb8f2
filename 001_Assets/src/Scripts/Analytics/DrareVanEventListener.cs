/*
 * Forwards game events from EventDispatcher to DrareVanManager's analytics. Some events are sent
 * at once, as level-play, social or connection-change events. Others only accumulate counters and
 * flags in RoundEndBIData for a round summary. ListenStart and ListenStop register and remove the
 * main handlers as a set, guarded by a flag so each handler is attached once. The daub-finished
 * handler is registered separately and removes itself after firing. Every handler casts the
 * incoming IEvent to the concrete event class it expects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.analytics;

namespace com.pellano.slingo.analytics
{
    public sealed class DrareVanEventListener
    {
        /// <summary>
        /// Built once when the type is first used; Instance always returns this same object.
        /// </summary>
        private static readonly DrareVanEventListener instance = new DrareVanEventListener();


        /// <summary>
        /// Keeps ListenStart and ListenStop balanced: a second ListenStart returns false without
        /// adding duplicate handlers, and ListenStop does nothing unless listening.
        /// </summary>
        private bool IsListening = false;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static DrareVanEventListener()
        {
        }

        /// <summary>
        /// Private, so the static field is the only instance.
        /// </summary>
        private DrareVanEventListener()
        {
        }

        public static DrareVanEventListener Instance
        {
            get
            {
                return instance;
            }
        }

        public bool ListenStart()
        {
            if (IsListening)
            {
                return false;
            }
            IsListening = true;

            // Fifteen subscriptions; both extra-spins options share one handler, which tells them
            // apart by event type.
            EventDispatcher.AddListener(SlingoEventType.SPIN_END, OnSpinEnd);
            EventDispatcher.AddListener(SlingoEventType.PATTERN_COMPLETE, OnPatternComplete);
            EventDispatcher.AddListener(SlingoEventType.MINIGAME_START, OnMiniGameStart);
            EventDispatcher.AddListener(SlingoEventType.MINIGAME_COMPLETE, OnMiniGameComplete);
            EventDispatcher.AddListener(SlingoEventType.SLINGO, OnSlingo);
            EventDispatcher.AddListener(SlingoEventType.FULL_CARD, OnFullCard);
            EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLogin);
            EventDispatcher.AddListener(SlingoEventType.LEVEL_RESULT, OnLevelResult);
            EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
            EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_OPTION_A, OnExtraSpinsGenericEvent);
            EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_OPTION_B, OnExtraSpinsGenericEvent);
            EventDispatcher.AddListener(SlingoEventType.STORE_PURCHASE, OnStorePurchase);
            EventDispatcher.AddListener(SlingoEventType.FACEBOOK_PLAYER_DATA_RETRIEVED, OnFacebookPlayerDataRetrieved);
            EventDispatcher.AddListener(SlingoEventType.POWERUP_INSTANCE_CONSUMED, OnPowerupInstanceConsumed);
            EventDispatcher.AddListener(SlingoEventType.MYSTERY_BOX_EVENT, OnMysteryBoxEvent);

            return true;
        }

        public bool ListenStop()
        {
            if (!IsListening)
            {
                return false;
            }

            // Removes the same fifteen handlers that ListenStart added, so a later ListenStart can
            // register them again.
            EventDispatcher.RemoveListener(SlingoEventType.SPIN_END, OnSpinEnd);
            EventDispatcher.RemoveListener(SlingoEventType.PATTERN_COMPLETE, OnPatternComplete);
            EventDispatcher.RemoveListener(SlingoEventType.MINIGAME_START, OnMiniGameStart);
            EventDispatcher.RemoveListener(SlingoEventType.MINIGAME_COMPLETE, OnMiniGameComplete);
            EventDispatcher.RemoveListener(SlingoEventType.SLINGO, OnSlingo);
            EventDispatcher.RemoveListener(SlingoEventType.FULL_CARD, OnFullCard);
            EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLogin);
            EventDispatcher.RemoveListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
            EventDispatcher.RemoveListener(SlingoEventType.LEVEL_RESULT, OnLevelResult);
            EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_OPTION_A, OnExtraSpinsGenericEvent);
            EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_OPTION_B, OnExtraSpinsGenericEvent);
            EventDispatcher.RemoveListener(SlingoEventType.STORE_PURCHASE, OnStorePurchase);
            EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_PLAYER_DATA_RETRIEVED, OnFacebookPlayerDataRetrieved);
            EventDispatcher.RemoveListener(SlingoEventType.POWERUP_INSTANCE_CONSUMED, OnPowerupInstanceConsumed);
            EventDispatcher.RemoveListener(SlingoEventType.MYSTERY_BOX_EVENT, OnMysteryBoxEvent);

            // The flag is cleared only after all removals, so ListenStart can run again.
            IsListening = false;

            return true;
        }

        // Daubs are late so need to listen for them individually
        public void ListenForDaubFinish()
        {
            // Independent of IsListening: each call adds the handler, and OnDaubFinished detaches
            // it after the first DAUB_FINISHED it receives.
            EventDispatcher.AddListener(SlingoEventType.DAUB_FINISHED, OnDaubFinished);
        }


        // Event handling
        private void OnSpinEnd(IEvent evt)
        {
            // An explicit cast, so an event of any other class under this type throws
            // InvalidCastException.
            SpinEndEvent spinEndEvent = (SpinEndEvent)evt;

            Dictionary<string, string> param = new Dictionary<string, string>();

            // EXTRA_PREMIUM maps to "gold", EXTRA_COIN to "coin", and every other spin type stays
            // "regular".
            string spinType = "regular";
            if (spinEndEvent.SpinType == SpinType.EXTRA_PREMIUM)
            {
                spinType = "gold";
            }
            else if (spinEndEvent.SpinType == SpinType.EXTRA_COIN)
            {
                spinType = "coin";
            }
            param.Add("SpinType", spinType);

            SymbolData[] results = spinEndEvent.SpinResult.getReelResults();

            // Keys are 1-based and null reels are skipped, so results [A, null, C] produce Reel1
            // and Reel3 only.
            for (int i = 0; i < results.Length; ++i)
            {
                if (results[i] != null)
                {
                    param.Add("Reel" + (i + 1), results[i].ToString());
                }
            }

            DrareVanManager.Instance.PlayerLevelPlayEvent("spin", null, param);
        }

        private void OnPatternComplete(IEvent evt)
        {
            // Marks the round summary before the immediate pattern_complete event is sent.
            DrareVanManager.Instance.RoundEndBIData.PatternComplete = true;
            DrareVanManager.Instance.PlayerLevelPlayEvent("pattern_complete", null, null);
        }

        private void OnExtraSpinsGenericEvent(IEvent evt)
        {
            ExtraSpinsGenericEvent extraSpinsEvent = (ExtraSpinsGenericEvent)evt;

            // Option A is counted under "4_spins" and option B under "10_spins". The first
            // occurrence sets 1 and later ones add 1, so two option A events leave
            // FinalSpins["4_spins"] at 2.
            switch (extraSpinsEvent.GetEventType())
            {
                case SlingoEventType.EXTRA_SPINS_OPTION_A:
                    if (DrareVanManager.Instance.RoundEndBIData.FinalSpins.ContainsKey("4_spins"))
                    {
                        DrareVanManager.Instance.RoundEndBIData.FinalSpins["4_spins"] = DrareVanManager.Instance.RoundEndBIData.FinalSpins["4_spins"] + 1;
                    }
                    else
                    {
                        DrareVanManager.Instance.RoundEndBIData.FinalSpins["4_spins"] = 1;
                    }
                    break;
                case SlingoEventType.EXTRA_SPINS_OPTION_B:
                    if (DrareVanManager.Instance.RoundEndBIData.FinalSpins.ContainsKey("10_spins"))
                    {
                        DrareVanManager.Instance.RoundEndBIData.FinalSpins["10_spins"] = DrareVanManager.Instance.RoundEndBIData.FinalSpins["10_spins"] + 1;
                    }
                    else
                    {
                        DrareVanManager.Instance.RoundEndBIData.FinalSpins["10_spins"] = 1;
                    }
                    break;
            }
        }

        private void OnStorePurchase(IEvent evt)
        {
            StorePurchaseEvent storeEvent = (StorePurchaseEvent)evt;
            PurchaseItem item = storeEvent.item;

            // Only the "default_mobile" store adds baseAmount to GoldPurchase; purchases with any
            // other storeId are ignored here.
            switch (item.storeId)
            {
                case "default_mobile":
                    {
                        DrareVanManager.Instance.RoundEndBIData.GoldPurchase += item.baseAmount;
                        break;
                    }

            }
        }

        // Minigame
        private void OnMiniGameComplete(IEvent evt)
        {
            MinigameCompleteEvent mgCompleteEvent = (MinigameCompleteEvent)evt;
            // Overwrites the minigame fields, so the round data holds only the most recent
            // minigame's values.
            DrareVanManager.Instance.RoundEndBIData.MinigameName = mgCompleteEvent.MiniGameType.ToString();
            DrareVanManager.Instance.RoundEndBIData.MinigameBet = mgCompleteEvent.PointsBet;
            // Skip and Won both come from Result; a result that is neither leaves both false.
            DrareVanManager.Instance.RoundEndBIData.MinigameSkip = mgCompleteEvent.Result == MiniGameResult.SKIP;
            DrareVanManager.Instance.RoundEndBIData.MinigameWon = mgCompleteEvent.Result == MiniGameResult.WIN;

            DrareVanManager.Instance.PlayerLevelPlayEvent("minigame_end", null, null);
        }

        private void OnMiniGameStart(IEvent evt)
        {
            DrareVanManager.Instance.PlayerLevelPlayEvent("minigame_start", null, null);
        }

        // Slingo
        private void OnSlingo(IEvent evt)
        {
            SlingoEvent slingoEvt = (SlingoEvent)evt;

            Dictionary<string, string> param = new Dictionary<string, string>();

            // SlingoCount 2, 3 and 4 map to Double, Triple and Quad. Any other count, including 1,
            // 0 or above 4, stays "Single", and the raw count is still sent as the event value.
            string type = "Single";
            if (slingoEvt.SlingoCount == 2)
            {
                type = "Double";
            }
            else if (slingoEvt.SlingoCount == 3)
            {
                type = "Triple";
            }
            else if (slingoEvt.SlingoCount == 4)
            {
                type = "Quad";
            }

            param.Add("SlingoType", type);

            DrareVanManager.Instance.PlayerLevelPlayEvent("slingo", slingoEvt.SlingoCount, param);
        }

        // Full card
        private void OnFullCard(IEvent evt)
        {
            DrareVanManager.Instance.PlayerLevelPlayEvent("full_card", null, null);
            // Set to 1 rather than incremented, so several full cards in one round still record 1.
            DrareVanManager.Instance.RoundEndBIData.FullCard = 1;
        }

        private void OnDaubFinished(IEvent evt)
        {
            DrareVanManager.Instance.PlayerLevelPlayEvent("daub_end", null, null);
            // Detaches itself, so daub_end is reported once for each ListenForDaubFinish call.
            EventDispatcher.RemoveListener(SlingoEventType.DAUB_FINISHED, OnDaubFinished);
        }

        private void OnFacebookLogin(IEvent evt)
        {
            DrareVanManager.Instance.SocialEvent("connect", "facebook", null);
        }

        private void OnInternetConnectionChange(IEvent evt)
        {
            InternetConnectionChangeEvent internetConnectionEvent = (InternetConnectionChangeEvent)evt;
            string eventId = internetConnectionEvent.isOnline ? "to_online" : "to_offline";
            // Unity's seconds since the game started, truncated to whole seconds by the int cast.
            int timeOfEvent = (int)Time.time;

            DrareVanManager.Instance.PlayerConnectionChangeEvent(eventId, timeOfEvent, null);

        }

        private void OnLevelResult(IEvent evt)
        {
            LevelResultEvent levelResultEvent = (LevelResultEvent)evt;
            LevelResult result = levelResultEvent.Result;

            // Win is sent as the numeric value 1 or 0. The other results are sent as strings
            // through ToString, so booleans appear as "True" or "False".
            int winAsInt = result.Win ? 1 : 0;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("PatternComplete", result.PatternComplete.ToString());
            param.Add("CardComplete", result.FullCard.ToString());
            param.Add("Slingos", result.Slingos.ToString());
            param.Add("Points", result.Points.ToString());
            param.Add("Ringos", result.Ringos.ToString());

            DrareVanManager.Instance.PlayerLevelPlayEvent("end", winAsInt, param);
        }

        private void OnFacebookPlayerDataRetrieved(IEvent evt)
        {
            FacebookPlayerDataRetrievedEvent playerDataEvent = (FacebookPlayerDataRetrievedEvent)evt;

            // Passes the retrieved player data through unchanged.
            DrareVanManager.Instance.DispatchGraphEvent(playerDataEvent.PlayerData);
        }

        private void OnPowerupInstanceConsumed(IEvent evt)
        {
            PowerupInstanceConsumedEvent powerupConsumedEvent = (PowerupInstanceConsumedEvent)evt;
            PowerupType type = powerupConsumedEvent.Powerup.Type;

            Debug.Log("Powerup instance consumed:" + type);

            // Same count-up pattern as FinalSpins, keyed by PowerupType: the first use stores 1,
            // and later uses add 1.
            if (DrareVanManager.Instance.RoundEndBIData.PowerupsUsed.ContainsKey(type))
            {
                DrareVanManager.Instance.RoundEndBIData.PowerupsUsed[type] =
                    DrareVanManager.Instance.RoundEndBIData.PowerupsUsed[type] + 1;
            }
            else
            {
                DrareVanManager.Instance.RoundEndBIData.PowerupsUsed[type] = 1;
            }
        }

        private void OnMysteryBoxEvent(IEvent evt)
        {
            MysteryBoxEvent mysteryBoxEvent = (MysteryBoxEvent)evt;
            // Only REW_SPINNERS rewards add their Value to SpinnersWon; mystery box events with
            // other reward types are ignored.
            if (mysteryBoxEvent.RewardType == RewardType.REW_SPINNERS)
            {
                DrareVanManager.Instance.RoundEndBIData.SpinnersWon += mysteryBoxEvent.Value;
            }
        }
    }
}
