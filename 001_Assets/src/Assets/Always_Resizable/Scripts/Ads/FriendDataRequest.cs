/*
 * Requests the friend-data service path, passing the list of friend ids under the friendIds key of
 * the form data.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendDataRequest : AbstractElreviaGameRequest {
	
	private List<string> friendIds;
	
	public FriendDataRequest(List<string> friendIds, System.Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/friend-data.json";
		this.friendIds = friendIds;
		IsDisposable = true;

	}

	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.FRIEND_DATA;
	}
	
	/// <summary>
	/// An existing friendIds entry is left in place, so a value put there earlier wins over the
	/// constructor list. The list is stored by reference, not copied.
	/// </summary>
	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {
		if (!formData.ContainsKey("friendIds"))
			formData.Add("friendIds", friendIds);

		return formData;
	}

	public override System.Collections.Generic.Dictionary<string, object> GetRequestOperation() {
		return null;
	}
}
