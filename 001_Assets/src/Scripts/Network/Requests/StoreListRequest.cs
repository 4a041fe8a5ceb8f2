using System;
using System.Collections.Generic;

/// <summary>
/// Request for the store list: the premium stores and the non-premium stores with their items.
/// </summary>
public class StoreListRequest : AbstractElreviaGameRequest
{
    public StoreListRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback)
        : base(successCallback, failCallback)
    {
        path = "slingo/game/service/store/list.json";
        IsDisposableAfterRetry = true;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.STORE_LIST;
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
