/*
 * A mystery reward starts with type MYSTERY and Value 0. It keeps a list of possible rewards, and
 * Reward stays null until ResolveReward runs.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.slingo.data.cellItems
{
    /// <summary>
    /// A mystery reward: it stays a MYSTERY on the board, ResolveReward rolls which of its outcomes it gives (Reward).
    /// </summary>
    [Serializable]
    public class CellItemMysteryReward : CellItemReward
    {
        public CellItemMysteryReward(List<CellItemReward> outcomes) : base(CellItemType.MYSTERY, 0f)
        {
            Outcomes = outcomes;
        }

        public List<CellItemReward> Outcomes { get; protected set; }

        public CellItemReward Reward { get; protected set; }

        public void ResolveReward()
        {
            // Next(Count) returns 0 to Count-1, so each outcome is equally likely. An empty
            // Outcomes list makes the index 0 out of range, so the call throws.
            Reward = Outcomes[RandomProvider.GetThreadRandom().Next(Outcomes.Count)];
            Value = Reward.Value;
        }

        public override CellItem DeepClone()
        {
            // MemberwiseClone would share the Outcomes list, so the clone gets a new list of
            // deep-cloned outcomes that it can change without touching the original.
            CellItemMysteryReward returnObject = (CellItemMysteryReward)MemberwiseClone();
            returnObject.Outcomes = new List<CellItemReward>();
            foreach (CellItemReward outcome in Outcomes)
            {
                returnObject.Outcomes.Add((CellItemReward)outcome.DeepClone());
            }
            return returnObject;
        }
    }
}
