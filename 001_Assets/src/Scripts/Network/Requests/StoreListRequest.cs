using System;
using System.Collections.Generic;

/// <summary>
/// Request for the store list: the premium stores and the non-premium stores with their items.
/// </summary>
public class StoreListRequest : AbstractSlingoGameRequest
{
    public StoreListRequest(Action<AbstractSlingoGameRequest, Dictionary<string, object>> successCallback, Action<AbstractSlingoGameRequest> failCallback)
        : base(successCallback, failCallback)
    {
        path = "slingo/game/service/store/list.json";
        IsDisposableAfterRetry = true;
    }

    public override SlingoRequestType GetRequestType()
    {
        return SlingoRequestType.STORE_LIST;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        return formData;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
