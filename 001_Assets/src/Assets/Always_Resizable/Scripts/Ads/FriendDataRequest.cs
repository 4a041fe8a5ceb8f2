using UnityEngine;
using System.Collections.Generic;

public class FriendDataRequest : AbstractSlingoGameRequest {
	
	private List<string> friendIds;
	
	public FriendDataRequest(List<string> friendIds, System.Action<AbstractSlingoGameRequest, Dictionary<string, object>> successCallback, System.Action<AbstractSlingoGameRequest> failCallback) : base(successCallback, failCallback) {
		path = "slingo/game/service/friend-data.json";
		this.friendIds = friendIds;
		IsDisposable = true;

	}

	public override SlingoRequestType GetRequestType() {
		return SlingoRequestType.FRIEND_DATA;
	}
	
	override protected Dictionary<string,object> GetFormData(Dictionary<string,object> formData) {
		if (!formData.ContainsKey("friendIds"))
			formData.Add("friendIds", friendIds);

		return formData;
	}

	public override System.Collections.Generic.Dictionary<string, object> GetRequestOperation() {
		return null;
	}
}
