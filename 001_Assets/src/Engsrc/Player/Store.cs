/*
 * Builds one store from a server dictionary, reading each field only when its key is present; a
 * null input leaves every field at its default. Items are sorted by id. Schedule entries become
 * rules, and the end time of each is copied into the sale data. PassRules needs every non-null
 * rule to pass.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using com.pellano.slingo.analytics;
using com.pellano.slingo.player;

public class Store 
{
	#region local variables	
	private string id;
	private Dictionary<string, object> sale;
	private bool enabled;
	private int priority;
	private PurchaseItem[] purchaseItems;
	private IRule[] rules;
	#endregion
	public Store (Dictionary<string, object> rawStoreData)	
	{
        if (rawStoreData == null) { return; }
		
		if(rawStoreData.ContainsKey("enabled"))
		{
			enabled = (bool)rawStoreData["enabled"];
		}		
		
		if(rawStoreData.ContainsKey("id"))
		{
			id = (string)rawStoreData["id"];
		}		
		
		if (rawStoreData.ContainsKey("priority"))
		{
			priority = Convert.ToInt32(rawStoreData["priority"]);
		}
		
		if(rawStoreData.ContainsKey("items"))
		{
			parseStoreItems ((List<object>)rawStoreData ["items"]);
		}		
		
		if(rawStoreData.ContainsKey("sale"))
		{
			sale = (Dictionary<string, object>)rawStoreData["sale"];
		}

		// Rules are parsed after sale, so a schedule rule can write its end time into sale.
		if( rawStoreData.ContainsKey("rules"))
		{
			parseRules((List<object>)rawStoreData["rules"]);
		}

	}	

	public Dictionary<string, object> GetSale()
	{
		return sale;
	}

	public string GetId()
	{	
		return id;
	}		
	
	public bool GetEnabled()
	{
		return enabled;
	}

	public int GetPriority()
	{
		return priority;
	}

	public PurchaseItem[] GetItems()
	{
		return purchaseItems;
	}

	#region helper methods
	/// <summary>
	/// Filters on description equal to the argument.
	/// </summary>
	public PurchaseItem[] GetItemsByType(string externalId)
	{
		return purchaseItems.Where(
				delegate(PurchaseItem purchaseItem) { 
					return purchaseItem.description == externalId;
			}).ToArray();
	}
	
	/// <summary>
	/// True when there are no rules; null slots, left by rule types that are not schedules, are
	/// skipped.
	/// </summary>
	public bool PassRules(Player player)
	{
		bool result = true;		
		
		if (rules != null)
		{
			int rulesLength = rules.Length;			
			for (int i = 0; i < rulesLength; i++)
			{
				IRule rule = rules[i];
				if (rule != null && rule.Pass(player) == false)
				{
					result = false;
					break;
				}
			}
		}
		
		
		return result;
	}

	public IRule[] GetRules()
	{
		return rules;
	}
	
	public bool IsDefaultStore()
	{
		// Special store ids compared directly: "default" here and "new_player" below.
		return id == "default";		// MAGIC NUMBER
	}	public bool IsNewPlayerStore()
	{
		return id == "new_player";		// MAGIC NUMBER
	}

	#endregion
	#region parsing
	private void parseStoreItems(List<object> rawItemData)
	{		
		purchaseItems = new PurchaseItem[rawItemData.Count];
		int len = rawItemData.Count;
		for(int i = 0; i < len; i++) 
		{
			PurchaseItem purchaseItem = new PurchaseItem((Dictionary<string, object>)rawItemData[i], id);
			purchaseItems [i] =  purchaseItem; 
		}
		
		// Sorts items by id using string CompareTo, so GetItems returns them in that order rather
		// than server order.
		Array.Sort(purchaseItems, delegate (PurchaseItem item1, PurchaseItem item2) { return item1.id.CompareTo(item2.id); });
	}
	
	private void parseRules( List<object> rawRulesData)
	{
		//"rules": [{"endDate": 1486957857000, "type": "schedule", "startDate": 1483493157000}]

		if(rawRulesData == null) {
			DrareVanManager.Instance.ErrorEvent("rawRulesData null", "Store.parseRules() - rawRulesData is null");
			return;			
		}
		// The array has one slot per raw entry; entries that are not schedule rules stay null.
		rules = new IRule[rawRulesData.Count];

		int len = rawRulesData.Count;

		for (int i = 0; i < len; i++)
		{
			Dictionary<string, object> ruleData = (Dictionary<string, object>)rawRulesData[i];
			if (ruleData != null)
			{
				// The "type" key must exist; a null or empty value becomes "none" and is not
				// stored.
				string ruleType = (string.IsNullOrEmpty((string)ruleData["type"])) ? "none" : (string)ruleData["type"];

				//no type will not be stored in rules as there is no rule there
				if (ruleType == "schedule")
				{
					ScheduleRule storeLimitRule = new ScheduleRule((Dictionary<string, object>)rawRulesData[i]);
					rules[i] = storeLimitRule;
					//if a schedule rule is present, we set the store details end data using the server source of schedule rule
					if (sale!=null)
					{
						// The schedule's end time overwrites sale["endTime"] as a millisecond
						// string.
						sale["endTime"] = storeLimitRule.GetEndTime().ToString();
					}
				}			 
			}
		}


	}
	#endregion
}
