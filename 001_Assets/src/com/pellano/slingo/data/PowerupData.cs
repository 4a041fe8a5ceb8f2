/*
 * Describes one powerup by enum Type, numeric TypeId, Quantity, unlock level and unlock type. It
 * converts to and from a dictionary form, and ToObject writes the same keys the dictionary
 * constructor reads.
 */
using System;
using System.Collections.Generic;
// Powerup wrapper for playerChannel.
// Needs to work as a a serializable dictionary which needs to be parsed into the proper information
// for the local game UI.

namespace com.pellano.slingo.data
{
	public class PowerupData
	{
		public PowerupData()
		{
			Type = PowerupType.PUP_NONE;
			Quantity = 0;
			UnlockLevel = string.Empty;
			TypeId = 0;
		}

		public PowerupData(PowerupType type, int typeId, int quantity, string unlockLevel, PowerupUnlockType unlockType)
		{
			Type = type;
			TypeId = typeId;
			Quantity = quantity;
			UnlockLevel = unlockLevel;
			UnlockType = unlockType;
		}
		
		public PowerupData(Dictionary<string,object> data)
		{
			// Enum.Parse throws for an unknown type name, and the int casts are unboxings, so
			// typeId and instances must be boxed ints or this constructor throws.
			Type = (PowerupType)Enum.Parse(typeof(PowerupType), (string)data["type"]);
			TypeId = (int)data["typeId"];
			Quantity = (int)data["instances"];
			UnlockLevel = data["unlockLevel"].ToString();

			string unlockDescription = data["unlockType"].ToString();
			// An unrecognised unlockType string is not fatal: the explicit throw and any parse
			// failure both fall back to NoUnlock.
			try
			{
				if (!Enum.IsDefined(typeof(PowerupUnlockType), unlockDescription))
				{
					throw new Exception("Invalid unlock type [" + unlockDescription + "] defined for powerup type: [" + Type.ToString() + "].");
				}

				UnlockType = (PowerupUnlockType)Enum.Parse(typeof(PowerupUnlockType), unlockDescription);
			}
			catch (Exception)
			{
				UnlockType = PowerupUnlockType.NoUnlock;
			}
		}
		public PowerupType Type { get; set; }
		public int TypeId { get; set; }
		public int Quantity { get; set; }
		public string UnlockLevel { get; set; }
		public PowerupUnlockType UnlockType { get; set; }

		public Dictionary<string,object> ToObject()
		{
			Dictionary<string,object> result = new Dictionary<string,object>();
			result.Add("type",Type.ToString());
			result.Add("typeId",TypeId);
			result.Add("instances",Quantity);
			result.Add("unlockLevel",UnlockLevel);
			result.Add("unlockType",UnlockType.ToString());
			return result;
		}
	}
}
