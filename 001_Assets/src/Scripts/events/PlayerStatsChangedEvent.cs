/*
 * Tagged PLAYER_STATS_CHANGED, it can name a CollectRewardType and a GameObject. With no arguments
 * these default to CollectRewardType.None and null, so listeners must handle both.
 */
using UnityEngine;

namespace com.pellano.slingo.events
{
    public class PlayerStatsChangedEvent : BaseEvent
    {
        public CollectRewardType rewardType;
        public GameObject collectObject;

        public PlayerStatsChangedEvent(CollectRewardType rewardType = CollectRewardType.None, GameObject collectObject = null)
        {
            type = SlingoEventType.PLAYER_STATS_CHANGED;
            this.rewardType = rewardType;
            this.collectObject = collectObject;
        }
	}
}
