/*
 * Holds one gift or request, identified by an integer type code from 1 to 7. A gift is built
 * either from explicit values or from a server dictionary. GetGiftString turns a code into its
 * name and returns "UNKNOWN" for any other value.
 */
using System;
using System.Collections.Generic;

public class Gift
{
	public const int HEARTS = 1;
	public const int SPINS = 2;
	public const int ITEMS = 3;
	public const int COINS = 4;
	public const int UNLOCK = 5;
	public const int UNLOCK_REQUEST = 6;
	public const int HEARTS_REQUEST = 7;

	public int giftType;
	public int qty;
	public int kickback;
	public string gateId;
	public string message;
	public string title;
	/// <summary>
	/// Defaults to 25 unless a caller changes it.
	/// </summary>
	public int maxRecipients = 25;

	public Gift()
	{
	}

	public Gift(int giftType, int quantity, string title = "", string message = "")
	{
		this.giftType = giftType;
		this.qty = quantity;
		this.title = title;
		this.message = message;
	}

	public static string GetGiftString(int giftType)
	{
		switch (giftType)
		{
			case HEARTS:
				return "HEARTS";
			case SPINS:
				return "SPINS";
			case ITEMS:
				return "ITEMS";
			case COINS:
				return "COINS";
			case UNLOCK:
				return "UNLOCK";
			case UNLOCK_REQUEST:
				return "UNLOCK_REQUEST";
			case HEARTS_REQUEST:
				return "HEARTS_REQUEST";
			default:
				return "UNKNOWN";
		}
	}

	public Gift(Dictionary<string, object> giftData)
	{
		// A key is read only if it is present and non-null; otherwise giftType and qty stay 0 and
		// gateId stays null. Title, message and kickback are not read. Convert.ToInt32 accepts
		// numbers and numeric strings and throws on text that is not numeric.
		if (giftData.ContainsKey("giftid") && giftData["giftid"] != null) { this.giftType = Convert.ToInt32(giftData["giftid"]); }
		if (giftData.ContainsKey("qty") && giftData["qty"] != null) { this.qty = Convert.ToInt32(giftData["qty"]); }
		// Strips every quote and backslash, so a value such as \"g1\" becomes g1.
		if (giftData.ContainsKey("gateid") && giftData["gateid"] != null) { string s = giftData["gateid"].ToString(); s = s.Replace("\"", string.Empty); s = s.Replace("\\", string.Empty); this.gateId = s; }
	}
}
