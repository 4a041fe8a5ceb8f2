/*
 * Applies a transform preset (parent, local position, rotation, scale) chosen by screen
 * orientation and aspect type. Start registers the component with the TransitionManager, which
 * calls UpdateScreenOrientation at registration and again on each resolution change. The chosen
 * preset is applied at once and then enforced one more time in the next Update, in case something
 * moved the object in between. Configured delegates fire after each update, in play mode only.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TransitionAdjuster : MonoBehaviour
{
	public List<EventDelegate> delegatesList;
	public List<TransitionData> transitionDatas;
	private bool positionUpdated;
	private TransitionManager manager;
	private TransitionData transitionData;
	
	void Start () 
	{
		manager = (TransitionManager)FindObjectOfType(typeof(TransitionManager));
		if (manager != null) 
		{
			manager.RegisterAdjuster(this);
		}
	}
	
	void Update () 
	{
		if (positionUpdated) 
		{
			// Vector3.Equals compares components exactly, so any drift from the preset triggers a
			// reapply.
			if (!gameObject.transform.localPosition.Equals(this.transitionData.position) ||
			    !gameObject.transform.localEulerAngles.Equals(this.transitionData.rotation) ||
			    !gameObject.transform.localScale.Equals(this.transitionData.scale)) 
			{
				gameObject.transform.localPosition = this.transitionData.position;
				gameObject.transform.localEulerAngles = this.transitionData.rotation;
				gameObject.transform.localScale = this.transitionData.scale;
			}
			// Reset so the preset is enforced once per orientation update, not every frame.
			positionUpdated = false;
		}
	}
	
	void OnDestroy() 
	{
		if (manager != null)
		{
			manager.UnregisterAdjuster(this);
		}
	}
	
	public void UpdateScreenOrientation(ScreenOrientation orientation, AspectType aspect)
	{
		if( orientation == ScreenOrientation.Unknown )
		{
			// Unknown or INVALID arguments are replaced with the manager's cached values.
			orientation = TransitionManager.GetCurrentScreenOrientation();
		}

		if( aspect == AspectType.INVALID )
		{
			aspect = TransitionManager.GetAspectType();
		}

		// Exact orientation and aspect match first; a preset whose aspect is INVALID then serves
		// as the fallback for that orientation.
		TransitionData data = transitionDatas.Find( d => d.orientation == orientation && d.aspect == aspect);

		if( data == null )
		{
			data = transitionDatas.Find( d => d.orientation == orientation && d.aspect == AspectType.INVALID);
		}

		// With no match the transform is left untouched, but the delegates below still run.
		if (data != null)
		{
			if (data.parent != null)
			{
				// The parent is changed before the local values are set, so they are relative to
				// the new parent.
				gameObject.transform.parent = data.parent.transform;
			}
			
			gameObject.transform.localPosition = data.position;
			gameObject.transform.localEulerAngles = data.rotation;
			gameObject.transform.localScale = data.scale;
			positionUpdated = true;
			
			transitionData = data;
		}
		
		if ((delegatesList != null) && (delegatesList.Count > 0) && Application.isPlaying) 
		{
			EventDelegate.Execute(delegatesList);
		}
	}

	/// <summary>
	/// Checks the aspect only, across all orientations.
	/// </summary>
	public bool HasCurAspectSetting( AspectType aspect )
	{
		TransitionData data = transitionDatas.Find( ts => ts.aspect == aspect );

		if( data != null )
		{
			return true;
		}

		return false;
	}

}
