/*
 * Builds a store item description from a string-keyed dictionary, or from fixed placeholder
 * values. Properties are settable only inside the class. Any key missing from the dictionary
 * leaves its property at its default. The purchased currency type is worked out from the type
 * string the first time it is read and then cached. Two code methods turn that currency into short
 * capitalised or lower-case text.
 */
using System;

using System.Collections.Generic;
using com.pellano.slingo.events;

public class PurchaseItem
{
	/// <summary>
	/// Nullable so that "not yet worked out" can be told apart from a worked-out NONE. It is filled
	/// on the first read of PurchaseCurrencyType.
	/// </summary>
	private CurrencyType? purchaseCurrencyType;

	/// <summary>
	/// Keys for the nested inventory block. QUANTITY reads the "amount" field of a power-up entry.
	/// </summary>
	private class Keys
	{
		public const string INVENTORY = "inventory";
		public const string POWER_UP = "POWER_UP";
		public const string QUANTITY = "amount";
	}

	/// <summary>
	/// Placeholder values. The dictionary constructor does not chain to this one, so there any
	/// missing string key stays null instead of empty.
	/// </summary>
	public PurchaseItem()
	{
		id = 0;
		externalId = string.Empty;
		name = "Unknown";
		description = string.Empty;
		img = string.Empty;
		cost = 0;
		usdCost = 0;
		type = string.Empty;
		baseAmount = 0;
		bonusAmount = 0;
		salePct = 0;
		message = string.Empty;
		costCurrencyType = string.Empty;
		scenario = string.Empty;
		enabled = true;
		featured = false;
		premium = false;
	}

	/// <summary>
	/// Each value is copied only when its key is present. The (string) and (bool) casts throw
	/// InvalidCastException if the value has another type, while Convert accepts any boxed number.
	/// enabled falls back to true when absent, and storeId to "default".
	/// </summary>
	public PurchaseItem(Dictionary<string, object> item, string storeId = "default")
	{
		if(item.ContainsKey("id"))
		{
			id = Convert.ToInt32(item["id"]);
		}
		if(item.ContainsKey("externalId"))
		{
			externalId = (string) item["externalId"];
		}
		if(item.ContainsKey("name"))
		{
			name = (string) item["name"];
		}
		if(item.ContainsKey("description"))
		{
			description = (string) item["description"];
		}
		if(item.ContainsKey("imgFile"))
		{
			img = (string) item["imgFile"];
		}
		if(item.ContainsKey("cost"))
		{
			cost = Convert.ToSingle(item["cost"]);
		}
		if(item.ContainsKey("usdCost"))
		{
			usdCost = Convert.ToSingle(item["usdCost"]);
		}
		if(item.ContainsKey("type"))
		{
			type = (string) item["type"];
		}
		if(item.ContainsKey("enabled"))
		{
			enabled = (bool) item["enabled"];
		}
		else
		{
			enabled = true;
		}
		if(item.ContainsKey("featured"))
		{
			featured = (bool) item["featured"];
		}
		if(item.ContainsKey("baseAmount"))
		{
			baseAmount = Convert.ToInt32(item["baseAmount"]);
		}
		else if(item.ContainsKey("currency"))
		{
			// With no baseAmount, the currency map supplies both type and amount, overriding any
			// "type" read above. For {"coins": 500} this gives type "coins" and baseAmount 500.
			// With several pairs, the last one enumerated wins.
			Dictionary<string, object> currency = (Dictionary<string, object>) item["currency"];
			foreach(KeyValuePair<string, object> pair in currency)
			{
				type = pair.Key;
				baseAmount = Convert.ToInt32(pair.Value);
			}
		}
		if(item.ContainsKey("costCurrencyType"))
		{
			costCurrencyType = (string) item["costCurrencyType"];
		}
		// premium depends on costCurrencyType, so this must follow its read. It compares against
		// the enum's name text.
		if (costCurrencyType == CurrencyType.PREMIUM_GOLD.ToString())
		{
			premium = true;
		}
		if(item.ContainsKey("bonusAmount"))
		{
			bonusAmount = Convert.ToInt32(item["bonusAmount"]);
		}
		if(item.ContainsKey("salePct"))
		{
			salePct = Convert.ToInt32(item["salePct"]);
		}
		if(item.ContainsKey("message"))
		{
			message = (string) item["message"];
		}

		// Only the first POWER_UP entry counts. For example, {"POWER_UP": [{"amount": 3}]} gives
		// PowerupQuantity 3. The amount is read as long and then narrowed to int.
		Dictionary<string, object> inventory = item.TryGetValue<Dictionary<string, object>>("inventory");
		if (inventory != null && inventory.ContainsKey(Keys.POWER_UP))
		{
			List<object> powerUpList = inventory.TryGetValue<List<object>>(Keys.POWER_UP);
			if(powerUpList.Count > 0)
			{
				Dictionary<string, object> quantityDict = (Dictionary<string, object>)powerUpList[0];
				PowerupQuantity = (int)quantityDict.TryGetValue<long>(Keys.QUANTITY); // These values are long by default.
			}
		}

		this.storeId = storeId;
	}

	public string storeId
	{
		get;
		private set;
	}
	public int id
	{
		get;
		private set;
	}

	public string externalId
	{
		get;
		private set;
	}

	public string name
	{
		get;
		private set;
	}
	public string description
	{
		get;
		private set;
	}

	public string img
	{
		get;
		private set;
	}

	public float cost
	{
		get;
		private set;
	}

	public float usdCost
	{
		get;
		private set;
	}

	public string type
	{
		get;
		private set;
	}
	public int baseAmount
	{
		get;
		private set;
	}
	public int bonusAmount
	{
		get;
		private set;
	}
	public int salePct
	{
		get;
		private set;
	}

	public string message
	{
		get;
		private set;
	}

	public string costCurrencyType
	{
		get;
		private set;
	}

	public bool enabled
	{
		get;
		private set;
	}

	public bool featured
	{
		get;
		private set;
	}

	public bool premium
	{
		get;
		private set;
	}

	/// <summary>
	/// A public field, unlike the other members, so outside code can change it after construction.
	/// </summary>
	public string scenario;

	public int PowerupQuantity {
		get;
		private set;
	}
		
	/// <summary>
	/// When type is null or empty the cache stays null. NONE is then returned and the work is
	/// retried on every read. For example, type "Hearts" is lowered to "hearts" and gives HEARTS.
	/// </summary>
	public CurrencyType PurchaseCurrencyType
	{
		get 
		{
			if (!purchaseCurrencyType.HasValue) 
			{
				DeterminePurchasedCurrencyType();
			}
			return (purchaseCurrencyType == null) ? CurrencyType.NONE : purchaseCurrencyType.Value;
		}
		private set 
		{
			purchaseCurrencyType = value;
		}
	}

	/// <summary>
	/// Shallow copy that also copies the cached currency type.
	/// </summary>
	public PurchaseItem Clone()
	{
		return (PurchaseItem) this.MemberwiseClone();
	}

	/// <summary>
	/// Matching is done on the lower-cased type, so "PremiumGold" and "premiumgold" both map to
	/// PREMIUM_GOLD. Unknown text maps to NONE.
	/// </summary>
	protected void DeterminePurchasedCurrencyType()
	{
		if (!string.IsNullOrEmpty(type)) 
		{
			string key = type.ToLower();
			switch (key) 
			{
			case "premiumgold":
				purchaseCurrencyType = CurrencyType.PREMIUM_GOLD;
				break;
			case "hearts":
				purchaseCurrencyType = CurrencyType.HEARTS;
				break;
			case "coins":
				purchaseCurrencyType = CurrencyType.COINS;
				break;
			default:
				purchaseCurrencyType = CurrencyType.NONE;
				break;
			}
		}
	}

	/// <summary>
	/// For other currencies, the enum name is lower-cased and then given a capital first letter:
	/// COINS gives "Coins". The default branch reads the field that the property getter has just
	/// filled.
	/// </summary>
	public string GetUpsightCode () 
	{
		switch (this.PurchaseCurrencyType) 
		{
		case(CurrencyType.PREMIUM_GOLD):
			return "Spinners";
		case(CurrencyType.NONE):
			return "Unknown";
		default:
			string lowerName = purchaseCurrencyType.ToString().ToLower();
			return char.ToUpper(lowerName[0]) + (lowerName.Length > 1 ? lowerName.Substring(1) : string.Empty);
		}
	}

	/// <summary>
	/// Same mapping kept all lower case: COINS gives "coins", and PREMIUM_GOLD gives "gold".
	/// </summary>
	public string GetUpsightEconomyEventCode() {
		switch (this.PurchaseCurrencyType) 
		{
		case(CurrencyType.PREMIUM_GOLD):
			return "gold";
		case(CurrencyType.NONE):
			return "unknown";
		default:
			return purchaseCurrencyType.ToString().ToLower();
		}
	}

}
