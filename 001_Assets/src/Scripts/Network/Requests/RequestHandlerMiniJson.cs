/*
 * Routes a finished request to exactly one of OnFailure or OnComplete, based on the network error,
 * the raw response text and the parsed JSON.
 */
using System.Collections.Generic;

public class RequestHandlerMiniJson
{
    public RequestHandlerMiniJson()
    {
    }

    /// <summary>
    /// Handle a response to a request.
    /// </summary>
    public void ReceiveRequest(IElreviaGameRequest request, Dictionary<string, object> json, NetworkError error = null)
    {
        if (error != null)
        {
            request.OnFailure();
            return;
        }
        if (string.IsNullOrEmpty(request.response))
        {
            request.OnFailure();
            return;
        }
        else
        {
            string response = request.response;
            if (json == null)
            {
                request.OnFailure();
                return;
            }
            // A parsed reply still fails when its status key is the string error; a reply with no
            // status key counts as success.
            if (json.ContainsKey("status") && (string)json["status"] == "error")
            {
                request.OnFailure();
            }
            else
            {
                request.OnComplete();
            }
        }
    }
}
