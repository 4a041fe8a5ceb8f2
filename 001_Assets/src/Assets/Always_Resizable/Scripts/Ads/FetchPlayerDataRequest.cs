/*
 * Requests the player-data service path, sending the player token as a game_session form field and
 * adding nothing to the shared form-data dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class FetchPlayerDataRequest : AbstractElreviaGameRequest {
	
	public FetchPlayerDataRequest(System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/player-data.json";
		IsDisposableAfterRetry = true;

	}

	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.FETCH_PLAYER_DATA;
	}
	
	/// <summary>
	/// Of the requests shown, only this one overrides GetParameters, so the token travels as a
	/// WWWForm field.
	/// </summary>
	public override WWWForm GetParameters(string playerToken) {
		WWWForm form = new WWWForm();
		form.AddField("game_session", playerToken);
		return form;
	}
	
	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {
		
		return formData;
	}

	public override System.Collections.Generic.Dictionary<string, object> GetRequestOperation() {
		return null;
	}
}
