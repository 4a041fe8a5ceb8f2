/*
 * Carries one premium purchase to the server's track-purchase service. The constructor keeps the
 * item, amount, cost, transaction id, receipt and restored flag, and GetFormData adds them to the
 * base form as eight fields when the request is built.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Request to report a premium (real money) purchase with its receipt, so the server credits what was bought.
/// </summary>
public class TrackPurchaseRequest : AbstractElreviaGameRequest
{
    /// <summary>
    /// Supplies storeId, id and externalId to the form, so a null item makes GetFormData throw.
    /// </summary>
    private PurchaseItem item;
    private int amount;
    private float cost;
    private string transactionId;
    private string receipt;
    /// <summary>
    /// Passed through unchanged as the form's restored field.
    /// </summary>
    private bool restored;

    public TrackPurchaseRequest(PurchaseItem item, int amount, float cost, string transactionId, string receipt, bool restored,
        Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback)
        : base(successCallback, failCallback)
    {
        path = "slingo/game/service/store/track-purchase.json";
        this.item = item;
        this.amount = amount;
        this.cost = cost;
        this.transactionId = transactionId;
        this.receipt = receipt;
        this.restored = restored;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.TRACK_PURCHASE;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        // Dictionary.Add throws on a key already present, so these names must not clash with
        // fields the base form already holds.
        formData.Add("storeId", item.storeId);
        formData.Add("itemId", item.id);
        formData.Add("externalId", item.externalId);
        formData.Add("amount", amount);
        formData.Add("cost", cost);
        formData.Add("transactionId", transactionId);
        formData.Add("receipt", receipt);
        formData.Add("restored", restored);
        return formData;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
