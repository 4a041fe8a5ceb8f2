/*
 * Base for requests to the game service. At construction each instance records a client time in
 * milliseconds and takes a sequence number from a counter shared by all requests. It builds its
 * payload through the two GetFormData overloads, which subclasses extend. GetParameters wraps that
 * payload in a Unity form, while GetRequestOperation packs it with a timestamp and the request
 * type into an operation dictionary. OnComplete or OnFailure runs the stored callback and then
 * sets IsDone.
 */
using System;
using System.Collections.Generic;
using SimpleJSON ;
using Facebook.MiniJSON;
public abstract class AbstractElreviaGameRequest : IElreviaGameRequest
{

    #region static
    /// <summary>
    /// Shared by every request instance and never reset, so the first request built gets sequence 1
    /// and the next gets 2.
    /// </summary>
    private static uint currentSequenceIndex = 0;
    #endregion

    public string levelId;
    public string mapId;
    #region vars
    /// <summary>
    /// Receives the request itself and the deserialized response object; the parameterless
    /// constructor leaves both callbacks null.
    /// </summary>
    protected Action<AbstractElreviaGameRequest, Dictionary<string, object> > completeCallback;
    protected Action< AbstractElreviaGameRequest > failureCallback;
    protected string path;
    protected string sequenceID;
    protected long clientTime;
    protected Dictionary<string, object> deserializedObject;
    public object userData;
    #endregion

    #region Properties
    public string response { get; set; } // server's response

    public string relativePath
    {
        get
        {
            return path;
        }
    }

    public RequestMethodType method { get; set; }

    public bool IsDisposable { get; protected set; }
    public bool IsDisposableAfterRetry { get; protected set; }
    public int ErrorCount { get; set; }

    public int ServerErrorCode { get; set; }

    public bool IsDone   { get; protected set; }
    #endregion
    #region methods
    /// <summary>
    /// With no callbacks stored, OnComplete and OnFailure only set IsDone.
    /// </summary>
    public AbstractElreviaGameRequest()
    {
        IsDisposable = false;
        IsDisposableAfterRetry = false;
        this.Initialize() ;
    }

    public AbstractElreviaGameRequest( Action< AbstractElreviaGameRequest, Dictionary<string, object> > successCallback, Action< AbstractElreviaGameRequest > failCallback )
    {
        this.Initialize() ;        
        this.completeCallback = successCallback;
        this.failureCallback = failCallback;       
    }

    /// <summary>
    /// Both constructors run this, so every construction uses up a sequence number even if the
    /// request is never sent. Example: a predicted time of 12.5 seconds gives a clientTime of
    /// 12500.
    /// </summary>
    protected void Initialize()
    {
        this.ServerErrorCode = 0;
        this.IsDone = false;

        this.clientTime = (long) (TimeUtils.PredictedRealTimeSecs() * 1000);
        this.sequenceID = GetNextSequenceIndex().ToString();
    }

    /// <summary>
    /// Every payload starts with the sequence number, which is then passed to the virtual overload
    /// for the request's own fields.
    /// </summary>
    protected virtual Dictionary<string, object> GetFormData()
    {
        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        paramDict.Add("seq", sequenceID);

        return GetFormData( paramDict );
    }

    /// <summary>
    /// Subclasses override this overload; an override that does not add levelId and mapId itself
    /// leaves them out. Dictionary.Add throws if the key is already present.
    /// </summary>
    protected virtual Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        formData.Add("levelId", levelId);
        formData.Add("mapId", mapId);
        return formData;
    }

    private uint GetNextSequenceIndex()
    {
        currentSequenceIndex++;
        return currentSequenceIndex;
    }
    
    public uint PeekCurrentSequenceIndex()
    {
        return currentSequenceIndex;
    }

    /// <summary>
    /// Adds game_session only for a non-empty token; the payload is serialized to JSON and passed
    /// through PrepareDataToSend before going under data.
    /// </summary>
    public virtual UnityEngine.WWWForm GetParameters( string playerToken )
    {
        UnityEngine.WWWForm wwwForm = new UnityEngine.WWWForm();
        
        if (!string.IsNullOrEmpty(playerToken))
        {
          wwwForm.AddField( "game_session" , playerToken );
        }

        string dataString = Facebook.MiniJSON.Json.Serialize( GetFormData() ) ;        
        dataString = (NetworkData.PrepareDataToSend(dataString));
        wwwForm.AddField( "data", dataString ) ;
        

        return wwwForm ;
    }


    #region interface
    public RequestMethodType GetRequestMethodType()
    {
        return RequestMethodType.POST;
    }
    /// <summary>
    /// GetRequestOperation calls this, so a subclass that keeps the base version throws
    /// NotSupportedException there.
    /// </summary>
    public virtual ElreviaRequestType GetRequestType()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The indexer overwrites any existing timestamp entry instead of throwing.
    /// </summary>
    public virtual Dictionary <string, object> GetRequestOperation()
    {
        Dictionary<string, object> opCode = new Dictionary<string, object>();
        Dictionary<string, object> formData = GetFormData();
        formData[ "timestamp" ] = this.clientTime;
        string dataStr = Facebook.MiniJSON.Json.Serialize( formData ).ToString();

        opCode[ "data" ] = dataStr;
        opCode[ "type" ] = GetRequestType().ToString();        
        return opCode;
    }

    /// <summary>
    /// A response equal to the empty string skips the callback. The cast expects a JSON object at
    /// top level. Any exception from deserializing or from the callback is caught and dropped, so
    /// IsDone is still set.
    /// </summary>
    public void OnComplete()
    {
        if( this.response != string.Empty && this.completeCallback != null )
        {
            try
            {
                var response = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize( this.response );            
                this.completeCallback( this, response );
            }
            catch ( Exception ) 
            {
            }
        }

        this.IsDone = true;
    }

    /// <summary>
    /// Exceptions thrown by the failure callback are dropped, and IsDone is set either way.
    /// </summary>
    public void OnFailure()
    {
        if( this.failureCallback != null )
        {
            try
            {
                this.failureCallback( this );
            }
            catch ( Exception )
        
            {                                               
            }
        }
        this.IsDone = true;
    }
    #endregion
    #endregion
}
