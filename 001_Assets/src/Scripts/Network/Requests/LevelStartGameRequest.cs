/*
 * Builds the level-start form from the cost, purchase and inventory data given through the
 * setters, plus the level and map ids. Purchases and inventory items are turned into lists of
 * small maps, and a shared level token can replace any existing levelToken entry.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Request object used at the start of a level/board. The player is being presented with a loading/start screen while requesting the initial state of the board
/// </summary>
[Serializable]
public class LevelStartGameRequest : AbstractElreviaGameRequest
{
	private Dictionary<string, int> costData;
	private List<PurchaseItem> purchaseData;
	private List<int> inventoryUsed;

    public LevelToken SharedLevelToken;

	public LevelStartGameRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
	{
		path = "slingo/game/service/level-start.json";
	}

	public override ElreviaRequestType GetRequestType()
	{
		return ElreviaRequestType.LEVEL_START;
	}

	public void SetCostData(Dictionary<string, int> data)
    {
		costData = data;
	}

	public void SetPurchaseData(List<PurchaseItem> data)
    {
		purchaseData = data;
	}

	public void SetInventoryUsed(List<int> data)
    {
		inventoryUsed = data;
	}

	protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
		// levelId and mapId are added only if absent, since Dictionary.Add throws on a key already
		// present in the incoming form.
		if (!formData.ContainsKey("levelId"))
        {
			formData.Add("levelId", levelId);
		}
		if (!formData.ContainsKey ("mapId"))
        {
			formData.Add("mapId", mapId);
		}
		formData.Add("cost", costData);
        // The indexer, not Add, is used so a levelToken already in the form is overwritten; a null
        // or empty shared token leaves it as it is.
        if (NetworkWrapper.Instance.EnableExperimentalServerRequestQueue && SharedLevelToken != null && !string.IsNullOrEmpty(SharedLevelToken.Token)) {
            formData["levelToken"] = SharedLevelToken.Token;
        }

		List<object> purchaseList = new List<object>();
		if(purchaseData != null)
        {
			for (int i = 0, l = purchaseData.Count; i < l; i++)
            {
				Dictionary<string, object> item = new Dictionary<string, object>();
				PurchaseItem data = purchaseData[i];
				item.Add("storeId", data.storeId);
				item.Add("itemId", data.id);
				purchaseList.Add(item);
			}
		}
		// With no purchase data an empty list is still sent.
		formData.Add("purchases", purchaseList);

		List<object> inventoryList = new List<object>();
		if(inventoryUsed != null)
        {
			// Each used item becomes its own entry with amount 1, so [3, 3, 5] yields three
			// entries rather than a count of 2 for type 3; all of them go under EXTRA_SPIN.
			for (int i = 0, l = inventoryUsed.Count; i < l; i++)
            {
				Dictionary<string, object> item = new Dictionary<string, object>();
				item.Add("itemType", inventoryUsed[i]);
				item.Add("amount", 1);
				inventoryList.Add (item);
			}
		}
		Dictionary<string, object> inventoryMap = new Dictionary<string, object>
        {
			{ "EXTRA_SPIN", inventoryList }
		};
		formData.Add("inventoryUsed", inventoryMap);

		return formData;
	}
}
