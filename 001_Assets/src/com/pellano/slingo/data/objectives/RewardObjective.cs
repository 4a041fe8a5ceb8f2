/*
 * Links one ObjectiveData to the list of rewards it grants, clones itself, and totals reward
 * values by type.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.slingo.data.objectives
{
	[Serializable]
	public class RewardObjective:ICloneable
	{
		public RewardObjective(ObjectiveData objective)
		{
			Objective = objective;
			Rewards = new List<RewardData>();
		}
		public ObjectiveData Objective {
			get;set;
		}
		public List<RewardData> Rewards {
			get;set;
		}
		public object Clone(){
			return DeepClone();
		}
		/// <summary>
		/// The objective is shared by reference while each reward is cloned, so the copy's reward
		/// list and its entries are separate from the original's.
		/// </summary>
		public RewardObjective DeepClone(){
			RewardObjective uncompletedRewardObjective = new RewardObjective(Objective);
			//Clones reward list
			uncompletedRewardObjective.Rewards = new List<RewardData>();
			foreach(RewardData item in Rewards)
			{
				uncompletedRewardObjective.Rewards.Add(item.DeepClone());
			}
			return uncompletedRewardObjective;
		}
		
		/// <summary>
		/// Sums Value over every reward of the given type. Rewards of 5 and 3 of that type, plus
		/// one of another type, give 8; no match gives 0.
		/// </summary>
		public int GetSumOfRewardType(RewardType type)
		{
			int result = 0;
			foreach(RewardData item in Rewards)
			{
				if(item.RewardType == type)
				{
					result += item.Value;
				}
			}
			return result;
		}
		
	}
}
