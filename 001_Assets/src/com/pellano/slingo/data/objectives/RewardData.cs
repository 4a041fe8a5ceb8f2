/*
 * Pairs a RewardType with an int Value, which defaults to 0. The setters are limited to this class
 * and its subclasses, and DeepClone copies both values.
 */
using System;

namespace com.pellano.slingo.data.objectives
{
	[Serializable]
	public class RewardData : ICloneable
	{
		public RewardData(RewardType type)
		{
			RewardType = type;
			Value = 0;
		}
		public RewardData(RewardType type, int value)
		{
			RewardType = type;
			Value = value;
		}
		public RewardType RewardType {
			get;protected set;
		}
		public int Value {
			get;protected set;
		}
		public object Clone(){
			return DeepClone();
		}
		public RewardData DeepClone(){
			RewardData rewardClone = new RewardData(RewardType);
			rewardClone.Value = Value;
			return rewardClone;
		}
	}
}
