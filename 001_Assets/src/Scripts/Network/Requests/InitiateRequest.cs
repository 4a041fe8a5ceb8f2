/*
 * Builds the session-initiate call as a plain WWWForm rather than through GetFormData. Callers
 * fill the write-only properties, then GetParameters turns them into form fields; the constructor
 * marks the request disposable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class InitiateRequest : AbstractElreviaGameRequest
{
    /// <summary>
    /// Setters are public but getters are private, so these values are read back only inside
    /// GetParameters.
    /// </summary>
    public string Platform
    {
        private get;
        set;
    }

    private string _ClientVersion;

    public string ClientVersion
    {
        // Returns whatever Tweaks.Get gives for the key clientVersion, with the value last set
        // passed as its second argument.
        get 
        {
            return TelmeVan.Development.MCM.Tweaks.Get("clientVersion", _ClientVersion);
        }

        set
        { 
            _ClientVersion = value; 
        }
    }

    public string AuthToken
    {
        private get;
        set;
    }

    public string NetworkUID
    {
        private get;
        set;
    }

    public string AltUID
    {
        private get;
        set;
    }

    public string SwrveId
    {
        private get;
        set;
    }

    public InitiateRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
    {
        path = "slingo/session/initiate.json";
        IsDisposable = true;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.INITIATE;
    }

    public override WWWForm GetParameters(string playerToken)
    {
        WWWForm _form = new WWWForm();
        _form.AddField("authToken", AuthToken);
        _form.AddField("clientVersion", ClientVersion);
        _form.AddField("platform", Platform);
        _form.AddField("uid", NetworkUID);
        // swrveid and altUid are sent only when non-empty; authToken, clientVersion, platform and
        // uid are always added.
        if (!string.IsNullOrEmpty(SwrveId))
        {
            _form.AddField("swrveid", SwrveId);
        }
        if (!string.IsNullOrEmpty(AltUID))
        {
            _form.AddField("altUid", AltUID);
        }
        return _form;
    }

    public override Dictionary<string, object> GetRequestOperation()
    {
        return null;
    }
}
