/*
 * Claims a share by sending shareId and senderId, plus source when it is not empty.
 */
using System;
using System.Collections.Generic;

public class ClaimShareRequest : AbstractElreviaGameRequest
{
    public string ShareId { get; private set; }
    public string SenderId { get; private set; }

    public string Source = string.Empty;

    public ClaimShareRequest ( string shareId, string senderId, string source, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
        base( successCallback, failCallback )
    {
        path = "elrevia/game/service/claim-share.json";

        ShareId = shareId;
        SenderId = senderId;
        Source = source;
    }
	
	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.CLAIM_SHARE;
	}
	
	protected override Dictionary<string, object> GetFormData (Dictionary<string, object> formData)
	{
		// If either id is null, neither is sent and source is dropped too, leaving only the
		// sequence number.
		if( ShareId != null && SenderId != null )
		{
			formData.Add("shareId", ShareId);
			formData.Add("senderId", SenderId);
			
			if(!string.IsNullOrEmpty(Source)){
				formData.Add("source", Source);	
			}
		}
		return formData;
	}
	
	public override Dictionary <string, object> GetRequestOperation()
	{
        return null;
	}
}
