using System;
using com.pellano.slingo.utils;

namespace com.pellano.slingo {
	/// <summary>
	/// An enum class. This pseudo-enum is quite different from a proper enum
	/// so this class will act as an abstraction away from the actual implementation
	/// of enum.
	/// In this implementation, we have a private constructor. This means that enums
	/// of this type can *only* be created by using the tokens inside
	/// </summary>
	public sealed class ServerConfigEnum {
		// We have a private backing for our public name AND identifier.
		// The reason for this is because we can then do whatever weird processing we want
		// in the constructor call
		private readonly String name;
		/// <summary>
		/// Only name is exposed, through ToString.
		/// </summary>
		private readonly int value;
		
		/// <summary>
		/// This private constructor means that we can only create server config enums
		/// from the tokens below
		/// </summary>
		private ServerConfigEnum(int value, String name) {
			this.value = value;
			// Names with {0} get the platform string inserted, so "ad.reward.{0}.enabled" on
			// platform P becomes "ad.reward.P.enabled".
			if (name.Contains("{0}")) {
				this.name = string.Format(name, SystemUtils.GetPlatformString());
			} else {
				this.name = name;
			}
		}
	
		/// <summary>
		/// This enum constant represents the values for Rewarded Video to award Final Spins
		/// </summary>
		public static readonly ServerConfigEnum RV_FINAL_SPINS_ENABLED = new ServerConfigEnum(0, "ad.reward.finalspins.{0}.enabled");
		/// <summary>
		/// All constants are built when the type is first used, so the platform string is read only
		/// once.
		/// </summary>
		public static readonly ServerConfigEnum RV_FINAL_SPINS_MAX_PER_LEVEL = new ServerConfigEnum(1, "ad.reward.finalspins.{0}.cadence");
		public static readonly ServerConfigEnum RV_FINAL_SPINS_REWARD = new ServerConfigEnum(2, "ad.reward.finalspins.{0}.spin.reward");
		public static readonly ServerConfigEnum RV_FINAL_SPINS_STARTING_LEVEL = new ServerConfigEnum(3, "ad.reward.finalspins.{0}.starting.level");
		
		public static readonly ServerConfigEnum AD_REWARD_ENABLED = new ServerConfigEnum(4, "ad.reward.{0}.enabled");
		public static readonly ServerConfigEnum AD_REWARD_CADENCE = new ServerConfigEnum(5, "ad.reward.{0}.cadence");
		public static readonly ServerConfigEnum AD_REWARD_TIMESCALE = new ServerConfigEnum(6, "ad.reward.{0}.timescale");
		public static readonly ServerConfigEnum REWARD_VIDEO_COIN_BALANCE_THRESHOLD = new ServerConfigEnum(7, "ad.reward.{0}.lowcoin.threshold");
		
		/// <summary>
		/// Names without {0} are the same key on every platform.
		/// </summary>
		public static readonly ServerConfigEnum RINGO_GATE_UNLOCK_ENABLED = new ServerConfigEnum(8, "ringo.gate.unlock.enabled");
		public static readonly ServerConfigEnum GATE_UNLOCK_RINGO_COST = new ServerConfigEnum(9, "gate.unlock.ringo.cost");
		
		public static readonly ServerConfigEnum POWERUP_AD_REWARD_ENABLED = new ServerConfigEnum(10, "powerup.ad.reward.enabled");
		
		public static readonly ServerConfigEnum LEVEL_DATA_REFRESH_INTERVAL = new ServerConfigEnum(11, "levels.refresh.interval.ms"); 
	
		/// <summary>
		/// Returns the finished server config key, with the platform already inserted.
		/// </summary>
		public override String ToString() {
			return name;
		}
	}
}
