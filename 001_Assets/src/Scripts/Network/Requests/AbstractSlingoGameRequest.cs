using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Base of the game's server requests: the path, the form sent, the callbacks and the server's answer.
/// </summary>
public abstract class AbstractSlingoGameRequest : ISlingoGameRequest
{
    private static uint currentSequenceIndex = 0;

    public string levelId;
    public string mapId;
    public object userData;

    protected Action<AbstractSlingoGameRequest, Dictionary<string, object>> completeCallback;
    protected Action<AbstractSlingoGameRequest> failureCallback;
    protected string path;
    protected string sequenceID;
    protected long clientTime;

    public string response { get; set; } // server's response

    public string relativePath
    {
        get { return path; }
    }

    public bool IsDisposable { get; protected set; }
    public bool IsDisposableAfterRetry { get; protected set; }
    public bool IsDone { get; protected set; }

    protected AbstractSlingoGameRequest()
    {
    }

    public AbstractSlingoGameRequest(Action<AbstractSlingoGameRequest, Dictionary<string, object>> successCallback, Action<AbstractSlingoGameRequest> failCallback)
    {
        IsDone = false;
        clientTime = TimeUtils.PredictedRealTimeSecs() * 1000;
        sequenceID = (++currentSequenceIndex).ToString();
        completeCallback = successCallback;
        failureCallback = failCallback;
    }

    protected virtual Dictionary<string, object> GetFormData()
    {
        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        paramDict.Add("seq", sequenceID);
        return GetFormData(paramDict);
    }

    protected virtual Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData.Add("levelId", levelId);
        formData.Add("mapId", mapId);
        return formData;
    }

    public virtual UnityEngine.WWWForm GetParameters(string playerToken)
    {
        UnityEngine.WWWForm wwwForm = new UnityEngine.WWWForm();
        if (!string.IsNullOrEmpty(playerToken))
        {
            wwwForm.AddField("game_session", playerToken);
        }
        wwwForm.AddField("data", NetworkData.PrepareDataToSend(Json.Serialize(GetFormData())));
        return wwwForm;
    }

    public virtual SlingoRequestType GetRequestType()
    {
        throw new NotSupportedException();
    }

    /// <summary>The request as one operation of a batch ({type, data}), or null if it must be sent on its own.</summary>
    public virtual Dictionary<string, object> GetRequestOperation()
    {
        Dictionary<string, object> formData = GetFormData();
        formData["timestamp"] = clientTime;
        Dictionary<string, object> opCode = new Dictionary<string, object>();
        opCode["data"] = Json.Serialize(formData);
        opCode["type"] = GetRequestType().ToString();
        return opCode;
    }

    public virtual void OnComplete()
    {
        if (!string.IsNullOrEmpty(response) && completeCallback != null)
        {
            try
            {
                completeCallback(this, (Dictionary<string, object>)Json.Deserialize(response));
            }
            catch (Exception)
            {
            }
        }
        IsDone = true;
    }

    public virtual void OnFailure()
    {
        if (failureCallback != null)
        {
            try
            {
                failureCallback(this);
            }
            catch (Exception)
            {
            }
        }
        IsDone = true;
    }
}
