/*
 * Requests the game-config service path, sending the requested key names under the keys entry of
 * the form data.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameConfigRequest : AbstractElreviaGameRequest {
	
	private List<string> keys;
	
	public GameConfigRequest(List<string> keys, System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/game-config.json";
		this.keys = keys;
		IsDisposable = true;

	}

	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.GAME_CONFIG;
	}
	
	/// <summary>
	/// An existing keys entry is kept and the constructor list is ignored. A null list is still
	/// added, as a null value.
	/// </summary>
	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {
		if (!formData.ContainsKey("keys"))
			formData.Add("keys", keys);

		return formData;
	}

	public override System.Collections.Generic.Dictionary<string, object> GetRequestOperation() {
		return null;
	}
}
