/*
 * Builds the form for the gifts endpoint in one of two modes: sending a gift from a Facebook app
 * request to a list of friends, or claiming a gift received in an inbox message. Each constructor
 * stores only the source its mode needs, and GetFormData picks the mode by whether fbAppRequest is
 * set.
 */
using System;
using System.Collections.Generic;

public class GiftsRequest : AbstractElreviaGameRequest
{
    private CurrencyType type;
    private int value;

    private InboxMessageData inbox;
    private FacebookAppRequest fbAppRequest;
    private List<string> friendsList;

    /// <summary>
    /// Claim mode: fbAppRequest stays null, so GetFormData reads qty, giftType and the sender from
    /// this inbox message.
    /// </summary>
    public GiftsRequest(InboxMessageData inbox, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        path = "slingo/game/service/gifts.json";
        this.inbox = inbox;
    }

    /// <summary>
    /// Send mode: the gift details come from fbAppRequest, and friendsList is passed through
    /// unchanged as friendIds.
    /// </summary>
    public GiftsRequest(FacebookAppRequest fbAppRequest, List<string> friendsList, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        path = "slingo/game/service/gifts.json";
        this.fbAppRequest = fbAppRequest;
        this.friendsList = friendsList;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.GIFT;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData) 
    {
        // for gift amount
        if (fbAppRequest != null)
        {
            formData.Add("qty", fbAppRequest.gift.qty);
            formData.Add("giftType", fbAppRequest.gift.giftType);
            // gateId is optional; a null or empty value leaves the key out of the form.
            if (!String.IsNullOrEmpty(fbAppRequest.gift.gateId))
            {
                formData.Add("gateId", fbAppRequest.gift.gateId);
            }
            formData.Add("action", "send");

            formData.Add("friendIds", friendsList);
        }
        else
        {
            formData.Add("qty", inbox.giftData.qty);
            formData.Add("giftType", inbox.giftData.giftType);
            formData.Add("action", "claim");
            // The claim names one friend, the sender, still wrapped in a list so friendIds has the
            // same shape as in send mode.
            List<string> friendIds = new List<string>();
            friendIds.Add(inbox.fromId);
            formData.Add("friendIds", friendIds);

            // Unlock gifts also carry itemCategory UNLOCK with itemType 1.
            if (inbox.giftData.giftType == (int)GiftType.PowerUpUnlock)
    	    {
    	        formData.Add("itemCategory", "UNLOCK");
    	        formData.Add("itemType", 1);
    	    }
        }
        return formData;
    }

    public override Dictionary<string,object> GetRequestOperation()
    {
        return null;
    }
}
