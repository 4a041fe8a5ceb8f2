/*
 * Describes one change to a player stat as a param, its value and an action, and turns it into a
 * three-key map with the action written as a short verb string.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.network.request
{
    public class PlayerStatChange
    {
        public string Param;
        public string ParamValue;
        public PlayerStatChangeType Action;

        public PlayerStatChange(string key, string value, PlayerStatChangeType action)
        {
            Param = key;
            ParamValue = value;
            Action = action;
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("param", Param);
            dictionary.Add("paramValue", ParamValue);
            dictionary.Add("action", this.GetActionString(Action));
            return dictionary;
        }

        /// <summary>
        /// Maps each known action to its wire verb, for example PLAYERSTAT_INCREMENT to inc; any
        /// other value gives an empty string rather than an error.
        /// </summary>
        public string GetActionString(PlayerStatChangeType action)
        {
            switch (action)
            {
                case PlayerStatChangeType.PLAYERSTAT_CHANGE: return "update";
                case PlayerStatChangeType.PLAYERSTAT_INCREMENT: return "inc";
                case PlayerStatChangeType.PLAYERSTAT_DECREMENT: return "dec";
                case PlayerStatChangeType.PLAYERSTAT_REMOVE: return "remove";
                default: return string.Empty;
            }
        }
    }
}
