/*
 * Builds a request to the dev-cheats service path that either sets one currency balance from a
 * type and amount, or forwards a dictionary supplied by the caller. The constructor used decides
 * which of the two GetFormData sends.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.slingo.data;

public class DevCheatsRequest : AbstractElreviaGameRequest {
	
	private CurrencyType type;
	private int value;
	/// <summary>
	/// Set only by the dictionary constructor. When it is non-null, GetFormData skips the currency
	/// switch entirely.
	/// </summary>
	private  Dictionary<string, object> customJson;
	
	public DevCheatsRequest(CurrencyType type, int value, System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/dev-cheats.json";
		this.type = type;
		this.value = value;
		IsDisposable = true;
	}

    public DevCheatsRequest(Dictionary<string, object> json, System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
        path = "slingo/game/service/dev-cheats.json";
        customJson = json;
        IsDisposable = true;
    }

    public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.DEV_CHEATS;
	}

	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {

		// Copies every custom pair through the indexer, so keys already in formData are
		// overwritten rather than rejected, then returns early.
		if (customJson != null)
			{ foreach (KeyValuePair<string, object> pair in customJson) formData[pair.Key] = pair.Value; return formData; }
			
		
		// Adds at most one key. A CurrencyType outside these four cases leaves formData unchanged,
		// and Add throws if the key is already present.
		switch(type) { 
		case CurrencyType.COINS:
			formData.Add("setCoins",value);
			break;
		case CurrencyType.HEARTS:
			formData.Add("setHearts",value);	
			break;
		case CurrencyType.PREMIUM_GOLD:
			formData.Add("setPremiumGold",value);
			break;
		case CurrencyType.RINGOS:
			formData.Add("setRingos",value);
			break;
		}
		
		return formData;
	}
	
	

	public override System.Collections.Generic.Dictionary<string, object> GetRequestOperation() {
		return null;
	}
}
