using System.Collections.Generic;

public interface IElreviaGameRequest : ISlingoGameRequest
{
    RequestMethodType GetRequestMethodType();
    ElreviaRequestType GetRequestType();
    Dictionary<string, object> GetRequestOperation();
}
