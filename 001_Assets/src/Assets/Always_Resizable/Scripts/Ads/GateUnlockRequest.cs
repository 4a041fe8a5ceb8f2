/*
 * Builds a gate-unlock request whose public properties the caller fills after construction.
 * GetFormData then copies the map id, gate id, both cost dictionaries and a text form of the
 * unlock type into the form data.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.slingo.data;

public class GateUnlockRequest : AbstractElreviaGameRequest {
	
	public string gateId { get; set; }
	public Dictionary<string, int> currencyCost { get; set; }
	public Dictionary<string, object> itemCost { get; set; }
	public GateType unlockType { get; set; }
	
	public GateUnlockRequest(System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/gate-unlock.json";
		// The cost dictionaries start empty, so an unfilled cost is sent as an empty map rather
		// than null.
		currencyCost = new Dictionary<string, int>();
		itemCost = new Dictionary<string, object>();
	}

	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.GATE_UNLOCK;
	}
	
	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {
		
		if (!formData.ContainsKey("mapId"))
			formData.Add("mapId", mapId);
		// Only mapId is checked first. These three use Add, which throws if formData already holds
		// the key.
		formData.Add("gateId", gateId);
		formData.Add("currencyCost", currencyCost);
		formData.Add("itemCost", itemCost);

        string unlock_type = string.Empty;
        switch (unlockType) {
        case GateType.AUTO:
            unlock_type = "auto";
            break;
        case GateType.FRIENDS:
            unlock_type = "friends";
            break;
        case GateType.PREMIUM_CURRENCY:
            unlock_type = "golden_spinners";
            break;
        case GateType.RINGOS:
            unlock_type = "ringos";
            break;
        }
        
        // An unmapped GateType leaves unlock_type empty, and then no unlockType key is sent at
        // all.
        if (unlock_type != string.Empty) {
            formData.Add("unlockType", unlock_type);
        }
		return formData;
	}
}
