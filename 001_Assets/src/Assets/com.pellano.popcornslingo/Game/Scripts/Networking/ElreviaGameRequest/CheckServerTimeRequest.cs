/*
 * Asks the server for its current time. It keeps the base payload of sequence number, levelId and
 * mapId, and gives no operation dictionary.
 */
using System;
using System.Collections.Generic;

public class CheckServerTimeRequest : AbstractElreviaGameRequest
{
    public CheckServerTimeRequest ( Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
        base ( successCallback, failCallback )
    {
        path = "elrevia/game/service/current-time.json" ;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.SERVER_TIME ;
    }
    
    public override Dictionary <string, object> GetRequestOperation()
    {
        return null;
    }
}
