using System;
using System.Collections.Generic;

/// <summary>
/// Request to notify backend of non-premium purchases so the customer is properly credited with the item he bought
/// </summary>
public class NonPremiumPurchaseRequest : AbstractElreviaGameRequest
{
    /// <summary>
    /// The item is fixed at construction. Subclasses cannot change it either, because the setter is
    /// private.
    /// </summary>
    public PurchaseItem ItemPurchased { get; private set; }

    public NonPremiumPurchaseRequest(PurchaseItem item, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback)
        : base(successCallback, failCallback)
    {
        path = "slingo/game/service/store/purchase-non-premium.json";
        ItemPurchased = item;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.PURCHASE_NONPREMIUM;
    }

    /// <summary>
    /// Gets the form data.
    /// </summary>
    /// <returns>The form data.</returns>
    /// <param name="formData">Form data.</param>
    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        // With a null item, only the base form data is sent.
        if (ItemPurchased != null)
        {
            // Only a null storeId is omitted. An empty string is still sent.
            if (ItemPurchased.storeId != null)
            {
                formData.Add("storeId", ItemPurchased.storeId);
            }
            formData.Add("itemId", ItemPurchased.id);
            // isStored is always true for this request.
            formData.Add("isStored", true);
        }
        return formData;
    }
}
