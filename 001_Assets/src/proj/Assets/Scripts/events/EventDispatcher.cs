/*
 * Keeps one static map from event type to a chained Callback delegate, shared by all callers.
 * AddListener creates a null entry on first use and chains the callback on. RemoveListener
 * unchains it and drops the key once the chain is empty. TriggerEvent invokes the chain for the
 * event's type, and the obsolete overload builds the matching event for a fixed set of types and
 * forwards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Assertions;

namespace com.pellano.slingo.events
{
    public class EventDispatcher
    {
        static Dictionary<SlingoEventType, Callback> eventDict = new Dictionary<SlingoEventType, Callback>();

        public static void AddListener(SlingoEventType eventType, Callback callback)
        {
            if (!eventDict.ContainsKey(eventType))
                eventDict.Add(eventType, null);

            // Delegate combination appends, so adding the same callback twice makes it run twice
            // per trigger.
            eventDict[eventType] += callback;
        }

        public static void RemoveListener(SlingoEventType eventType, Callback callback)
        {
            if (eventDict.ContainsKey(eventType))
            {
                // Delegate removal drops only the last matching occurrence; removing a callback
                // that was never added leaves the chain unchanged.
                eventDict[eventType] -= callback;
                // An emptied chain is null, so the key is removed and later lookups find no entry.
                if (eventDict[eventType] == null)
                    eventDict.Remove(eventType);
            }
        }

        public static bool HasListener(SlingoEventType eventType, Callback callback)
        {
            if (eventDict.ContainsKey(eventType))
            {
                Delegate[] invocationList = eventDict[eventType].GetInvocationList();
                // Contains uses delegate equality, which matches the same method on the same
                // target object.
                return invocationList.Contains(callback);
            }

            return false;
        }

        public static void TriggerEvent(IEvent evt)
        {
            Callback thisEvent;
            // The null check covers a key holding a null delegate; an event with no listeners is
            // silently dropped.
            if (eventDict.TryGetValue(evt.GetEventType(), out thisEvent) && thisEvent != null)
            {
                // Listeners run synchronously in the order they were added; an exception in one
                // stops the rest and propagates to the caller.
                thisEvent(evt);
            }
        }
        [System.Obsolete("Use TriggerEvent(Ievent) instead.")] 
        public static void TriggerEvent(SlingoEventType eventType)
        {
            // Types not listed here fall through and nothing is raised.
            switch (eventType)
            {
                case SlingoEventType.SLINGO_ANIM_DONE:
                    TriggerEvent(new SlingoAnimDoneEvent());
                    break;
                case SlingoEventType.SPIN_LOAD:
                    TriggerEvent(new SpinLoadEvent());
                    break;
                case SlingoEventType.EXTRA_SPINS_ENTER:
                    TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_ENTER));
                    break;
                case SlingoEventType.EXTRA_SPINS_EXIT:
                    TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_EXIT));
                    break;
                case SlingoEventType.EXTRA_SPINS_OPTION_A:
                    // This dereferences SlingoKingdom.instance.currentGame.gameData, so all three
                    // must be set before either spin-option type is triggered.
                    TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_OPTION_A, SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionA()));
                    break;
                case SlingoEventType.EXTRA_SPINS_OPTION_B:
                    TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_OPTION_B, SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionB()));
                    break;
                case SlingoEventType.BACKGROUND_SCRIM_FADED_IN:
                    TriggerEvent(new BackgroundScrimFadedInEvent());
                    break;
                case SlingoEventType.REPLAY:
                    TriggerEvent(new ReplayEvent());
                    break;
                case SlingoEventType.GAME_PAUSE:
                    TriggerEvent(new GamePauseEvent());
                    break;
                case SlingoEventType.GAME_UNPAUSE:
                    TriggerEvent(new GameUnpauseEvent());
                    break;
                case SlingoEventType.GAME_COMPLETE:
                    TriggerEvent(new GameCompleteEvent());
                    break;
            }
        }

        /// <summary>
        /// Drops every registration at once, including ones that other objects still rely on.
        /// </summary>
        public static void RemoveAllListeners()
        {
            eventDict.Clear();
        }
    }
}
