/*
 * Starts a challenge. The constructor begins the level token. The payload lists the challenge id
 * and any purchases set through SetPurchaseData, each sent as a storeId and itemId pair.
 */
using System;
using System.Collections.Generic;

public class ChallengeStartRequest : AbstractElreviaGameRequest
{
    public int ChallengeId { get; protected set; }
    public LevelToken LevelToken { get; protected set; }
    public List<PurchaseItem> purchaseData;

    /// <summary>
    /// Calls Begin on the token during construction; levelToken must not be null.
    /// </summary>
    public ChallengeStartRequest(LevelToken levelToken, int challengeId, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) :
      base(successCallback, failCallback)
    {
      path = "elrevia/game/service/challenge/start.json";
      IsDisposable = false;
      ChallengeId = challengeId;
      LevelToken = levelToken;
      LevelToken.Begin();
    }
    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHALLENGE_START;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData["challengeId"] = ChallengeId;

        // A null purchase list still sends purchases as an empty list.
        List<object> purchases = new List<object>();

        if (purchaseData != null)
        {
            int count = purchaseData.Count;

            for (int i = 0; i < count; ++i)
            {
                Dictionary<string, object> paramDict = new Dictionary<string, object>();
                PurchaseItem data = purchaseData[i];
            
                paramDict.Add("storeId", data.storeId);
                paramDict.Add("itemId", data.id);
                purchases.Add(paramDict);
            }
        }
        formData.Add("purchases", purchases);

        return formData;
    }

    /// <summary>
    /// Sets the token string that the payload reads the next time it is built.
    /// </summary>
    public void UpdateLevelToken(string levelToken)
    {
      LevelToken.Token = levelToken;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }

    /// <summary>
    /// Keeps the caller's list itself, so changes made to it before the payload is built show up in
    /// the payload.
    /// </summary>
    public void SetPurchaseData(List<PurchaseItem> data)
    {
        purchaseData = data;
    }
}
