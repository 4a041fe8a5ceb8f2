/*
 * Keeps a low-frame-rate flag in step with DataManager's LowFPSEvent and RestoredFPSEvent. On low
 * FPS it sets the flag and calls the stop method. On restore it clears the flag and calls the play
 * method, which acts only while the flag is clear.
 */
using UnityEngine;


// Determines when to play ambient
// animation based on visibility
public class AmbientAnimationController : MonoBehaviour {
	public Camera camera;
	/// <summary>
	/// Set by LowFPSEvent and cleared by RestoredFPSEvent; it gates PlayAmbientIfInView.
	/// </summary>
	private bool lowFPSTriggered;

	#region Monobehaviour
	void Start()
	{
		lowFPSTriggered = false;

		// Subscribed in Start and removed in OnDestroy, so DataManager.Instance must exist at both
		// points.
		DataManager.Instance.LowFPSEvent += OnLowFPSEvent;
		DataManager.Instance.RestoredFPSEvent += OnRestoredFPSEvent;
	}

	void OnDestroy()
	{
		DataManager.Instance.LowFPSEvent -= OnLowFPSEvent;
		DataManager.Instance.RestoredFPSEvent -= OnRestoredFPSEvent;
	}
	#endregion Monobehaviour

	#region Events
	void OnLowFPSEvent()
	{
		lowFPSTriggered = true;

		StopAllAmbientAnimation();
	}

	void OnRestoredFPSEvent()
	{
		lowFPSTriggered = false;

		PlayAmbientIfInView();
	}
	#endregion Events

	public void PlayAmbientIfInView()
	{
		if(!lowFPSTriggered)
		{

		}
	}

	public void StopAllAmbientAnimation()
	{

	}

}
