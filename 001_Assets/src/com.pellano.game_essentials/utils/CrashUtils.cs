using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;

using Debug = UnityEngine.Debug;


///<summary>Provides exception reporting functions and utilities
///to the game that would allow exceptions to be logged and reported
///to a 3rd party.</summary>
public class CrashUtils
{
    private static string buildVersion;
    /// <summary>
    /// Hooks both unhandled AppDomain exceptions and exceptions that pass through Unity's log.
    /// </summary>
    public static void Init()
    {
        // Once however often the game starts a scene: each crash is reported once.
        AppDomain.CurrentDomain.UnhandledException -= OnUnresolvedExceptionHandler;
        AppDomain.CurrentDomain.UnhandledException += OnUnresolvedExceptionHandler;
        Application.logMessageReceived -= OnDebugLogCallbackHandler;
        Application.logMessageReceived += OnDebugLogCallbackHandler;
    } // Init

	/// <summary>
	/// Adds one entry per stack frame, keyed Frame0, Frame1 and so on. Without debug symbols, the
	/// file name is empty and the line number is 0.
	/// </summary>
	private static void CreateLogError( Exception e )
	{
		// Get stack trace for the exception with source file information
		StackTrace st = new StackTrace(e, true);
		
		Dictionary<string,string> paramDic = new Dictionary<string, string>();
		paramDic.Add( "message", e.Message );
		paramDic.Add( "source", e.Source );
		
		for( int i = 0; i < st.FrameCount; i++ )
		{
			string frameInfo = string.Empty;
			StackFrame sf = st.GetFrame( i );
			frameInfo += " " + sf.GetMethod().DeclaringType.Name;
			frameInfo += "::" + sf.GetMethod().Name;
			frameInfo += " in " + sf.GetFileName();
			frameInfo += " line " + sf.GetFileLineNumber();
			
			paramDic.Add( "Frame" + i, frameInfo );
		}
		
		DrareVanManager.Instance.CustomEvent("crash_report", "sysops", string.Empty, string.Empty, paramDic);
	}
    
    private static void OnUnresolvedExceptionHandler( object sender, UnhandledExceptionEventArgs args )
    {
		if( args == null || args.ExceptionObject == null )
		{
			return;
		}

		// We don't care about Warnings and other debug types, 
		// Only exceptions. So exit.
		if( !( args.ExceptionObject is Exception ) )
		{
			return;
		}
		
		CreateLogError( (Exception)args.ExceptionObject );
    } // OnUnresolvedExceptionHandler

	/// <summary>
	/// Only LogType.Exception is reported here; plain errors and asserts are filtered out.
	/// </summary>
	private static void OnDebugLogCallbackHandler( string condition, string stack, LogType type )
	{
		// We don't care about Warnings and other debug types, 
		// This is mostly to catch Asserts and Exceptions
		if( type != LogType.Exception )
		{
			return;
		}

		Dictionary<string, string> customEvent = new Dictionary<string, string>();
		customEvent.Add( "condition", condition );
		customEvent.Add( "stack", stack );
		customEvent.Add( "operatingSystem", SystemInfo.operatingSystem );
		customEvent.Add( "deviceModel", SystemInfo.deviceModel );
		customEvent.Add( "systemMemorySize", SystemInfo.systemMemorySize.ToString() );
		customEvent.Add( "deviceType", SystemInfo.deviceType.ToString() );
		
        // The build version is looked up lazily and cached once it is non-empty. If DataManager or
        // the config is missing, the value is sent as null and looked up again on the next
        // exception.
        if (string.IsNullOrEmpty(buildVersion))
        {
            DataManager dm = DataManager.Instance;
            if (dm != null)
            {
                SlingoConfig config = dm.GetSlingoConfig();
                if (config != null)
                {
                    buildVersion = config.BuildVersion;
                }
            }
        }
        customEvent.Add( "buildVersion", buildVersion );
		DrareVanManager.Instance.CustomEvent("crash_report", "sysops", string.Empty, string.Empty, customEvent );
	}
	
	/// <summary>
	/// Opens the file without append, so each call replaces its previous content.
	/// </summary>
	private static void WriteLogToFile( string condition, string stack, LogType type )
	{
		System.IO.StreamWriter Log = new System.IO.StreamWriter( System.IO.Path.Combine( Application.dataPath, "unityexceptions.txt" ) );
		Log.AutoFlush = true;
		Log.WriteLine( "{0}: {1}\n{2}", type, condition, stack );
	}
	
}
