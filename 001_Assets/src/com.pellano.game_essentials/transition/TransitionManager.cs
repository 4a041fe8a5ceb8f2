using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.events;

[ExecuteInEditMode]
public class TransitionManager : MonoBehaviour
{
	/// <summary>
	/// These are static, so they are shared by every manager. Start does not set them, so the first
	/// poll after Start reports a change again.
	/// </summary>
	static int ScreenHeight = -1;
	static int ScreenWidth = -1;

	public delegate void OrientationChangedHandler(ScreenOrientation CurrentScreenOrientation);
	private List<TransitionAdjuster> adjusterList;
	private static ScreenOrientation CurrentScreenOrientation;
	private static AspectType aspectType;
	private static ScreenOrientation ScreenOrientationPriorToLock;
	
	private OrientationChangedHandler orientationChangedHandler;

	public event OrientationChangedHandler OrientationChangedEvent
	{
		// Synchronized accessors lock on the instance, so adds and removes from other threads do
		// not interleave.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			orientationChangedHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			orientationChangedHandler -= value;
		}
	}
	void Awake()
	{
		// Awake creates the list before any adjuster's Start registers with it.
		this.adjusterList = new List<TransitionAdjuster>();
	}
	
	void onDestroy() 
	{
		this.adjusterList = null;
	}
	
	void Start () 
	{
		CurrentScreenOrientation = GetScreenOrientation();

		StartCoroutine( CheckScreenResolutionAndOrientation() );
		
		// Trigger an event to let android dialog scaler know
		// device resolution has changed
		EventDispatcher.TriggerEvent( new ResolutionChangedEvent() );

		// The orientation is computed first, so the adjusters and the handlers all receive the
		// same value.
		PerformOrientationUpdate(); 
		
		if (orientationChangedHandler != null) 
		{
			orientationChangedHandler(CurrentScreenOrientation);
		}
	}

	public void RegisterAdjuster(TransitionAdjuster adjuster)
	{
		// A duplicate registration is ignored. A new adjuster gets the current layout at once.
		if(!this.adjusterList.Contains(adjuster))
		{
			this.adjusterList.Add(adjuster);
			adjuster.UpdateScreenOrientation(TransitionManager.CurrentScreenOrientation, GetAspectType());
		}
	}
	
	public void UnregisterAdjuster(TransitionAdjuster adjuster)
	{
		if(this.adjusterList.Contains(adjuster))
		{
			this.adjusterList.Remove(adjuster);
		}
	}

	IEnumerator CheckScreenResolutionAndOrientation()
	{
		while( true ) 
		{
			// Polls every 0.1 seconds rather than every frame.
			yield return new WaitForSeconds( 0.1f );
			UpdateOrientation();

			yield return null;
		}
	}
	
	private void UpdateOrientation()
	{
		// Only a change in pixel dimensions triggers an update. A rotation that swaps width and
		// height counts as one.
		if (ScreenHeight != Screen.height ||
		    ScreenWidth != Screen.width) 
		{
			// Update screen dimensions
			ScreenHeight = Screen.height;
			ScreenWidth = Screen.width;
			
			// Let everyone know about screen orientation change
			EventDispatcher.TriggerEvent( new ResolutionChangedEvent() );

			CurrentScreenOrientation = GetScreenOrientation();
			PerformOrientationUpdate();
			
			if (orientationChangedHandler != null) 
			{
				orientationChangedHandler(CurrentScreenOrientation);
			}
		}
	}
	
	public void PerformOrientationUpdate()
	{
		UpdateCameraSize( CurrentScreenOrientation );

        AspectType aspect = GetAspectType();

		// Notify all adjusters of orientation change
		for (int i = 0; i < this.adjusterList.Count; ++i) 
		{
			TransitionAdjuster adjuster = this.adjusterList[i];	

            adjuster.UpdateScreenOrientation(CurrentScreenOrientation, aspect );
		}
	}
	
	// States if the game chooses any orientation by phone or selects a certain one.
	public static void LockScreenOrientation()
	{
		// Re-applies the current orientation. ReleaseLockedScreenOrientation sets AutoRotation
		// again.
		ScreenOrientationPriorToLock = Screen.orientation;
		Screen.orientation = ScreenOrientationPriorToLock;
	}
	
	public static void ReleaseLockedScreenOrientation()
	{
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	public static ScreenOrientation UpdateOrientationForInspector()
	{
		CurrentScreenOrientation = GetScreenOrientation();
		return CurrentScreenOrientation;
	}
	
	public static ScreenOrientation GetCurrentScreenOrientation()
	{
		// Unknown marks "not computed yet", so the first caller also sizes the camera.
		if (CurrentScreenOrientation == ScreenOrientation.Unknown) 
		{
			CurrentScreenOrientation = GetScreenOrientation();
			UpdateCameraSize( CurrentScreenOrientation );
		}

		return CurrentScreenOrientation;
	}

	public static void UpdateCameraSize()
	{
		UpdateCameraSize( CurrentScreenOrientation );
	}

	public static void UpdateCameraSize( ScreenOrientation so )
	{
		if (Camera.main)
		{
			if (so == ScreenOrientation.LandscapeLeft)
			{
				// 1 for landscape and 1.34 for every other value, Portrait included.
				Camera.main.orthographicSize = 1f;
			}
			else
			{
				Camera.main.orthographicSize = 1.34f;
			}
		}
	}
	
	/// <summary>
	/// PortraitUpsideDown maps to Portrait and LandscapeRight maps to LandscapeLeft. Unknown is
	/// decided by dimensions, so a square 1024x1024 screen counts as landscape.
	/// </summary>
	private static ScreenOrientation GetScreenOrientation()
	{
		ScreenOrientation returnValue = Screen.orientation;
		
		// A user has changed orientation to either Landscape or Protrait
		if( returnValue == ScreenOrientation.PortraitUpsideDown )
		{
			returnValue = ScreenOrientation.Portrait;
		}
		if( returnValue == ScreenOrientation.LandscapeLeft || returnValue == ScreenOrientation.LandscapeRight )
		{
			returnValue = ScreenOrientation.LandscapeLeft;
		}
		
		// Orientation is not known yet
		// Check the screen dimensions and map orientation to the logic
		if( returnValue == ScreenOrientation.Unknown )
		{
			returnValue = Screen.height <= Screen.width ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait ;
		}
		return returnValue;
	}
	
	/// <summary>
	/// Returns the size of the main game view. You can use both
	/// in edit time and run time. If you use this in edit time,
	/// it will return main game view size only in game view's opened
	/// already. Otherwise it will return Vector2.zero.
	/// 
	/// 
	/// NOTE: BE AWARE ABOUT THIS METHOD'S EXECUTION COST, IT'S AN EXPENSIVE METHOD
	/// DON'T USE IT ANYWHERE EXCEPT EDITOR SCRIPTS
	/// </summary>
	/// <returns>The main game view size.</returns>
	public static Vector2 GetMainGameViewSize()
	{
		// Relies on the UnityEditor assembly, which is only loaded in the editor.
		System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
		return (Vector2)Res;	
	}

	public static AspectType GetAspectType()
	{
		// Computed once and cached for the life of the process; later resolution changes do not
		// recompute it.
		if (aspectType == AspectType.INVALID) 
		{
			aspectType = PlatformManager.ComputeAspectType();
		}
		return aspectType;
	}
}
