/*
 * Moves a transform along a path shaped by two AnimationCurves over endTime seconds.
 * StartAnimation snaps the transform to startPosition and starts the clock. Update advances the
 * clock each frame, maps the elapsed fraction through each curve, and interpolates x and y between
 * the start and end positions. It raises AnimationCompleteEvent once the end is reached.
 */
using UnityEngine;

using TelmeVan.Core;

public class AnimationCurveAnim : MonoBehaviour
{
	// ---Public properties-------------------------------------
	public delegate void AnimationCompleteEventHandler(AnimationCurveAnim anim);
	
	[SerializeField]
	public AnimationCurve xCurve;
	
	[SerializeField]
	public AnimationCurve yCurve;
	
	public Vector2 startPosition;
	public Vector2 endPosition;
	
	public float endTime = 0;

	// ---Private properties-------------------------------------
	private float currentTime = 0;
	private bool isAnimating = false;
	
	private object data = null;

	// ---Private functions-------------------------------------
	
	private void Update()
	{
		if(isAnimating)
		{
			currentTime += Time.deltaTime;
			
			if(currentTime > endTime)
			{
				// Clamping makes the final fraction exactly 1; note the completion event fires
				// before this frame's final position is written below.
				currentTime = endTime;
				isAnimating = false;
				
				if(AnimationCompleteEvent != null)
				{
					AnimationCompleteEvent.Invoke(this);
				}
				
			}
			// Update position each frame
			Vector3 pos = transform.localPosition;
			
			float pos_x = xCurve.Evaluate(currentTime/endTime);
			// Example: start x 0, end x 200 and a curve value of 0.25 halfway through give x 50;
			// curve values above 1 overshoot the end.
			pos.x = startPosition.x + (endPosition.x - startPosition.x)*pos_x;
			
			float pos_y = yCurve.Evaluate(currentTime/endTime);
			pos.y = startPosition.y + (endPosition.y - startPosition.y)*pos_y;
			
			transform.localPosition = pos;
		}
	}
	
	public void StartAnimation()
	{
		currentTime = 0;
		isAnimating = true;
		// The Vector2-to-Vector3 conversion sets z to 0 here, while Update keeps whatever z is
		// current.
		transform.localPosition = startPosition;
	}
	
	public void StartAnimation( object data )
	{
		this.data = data;
		StartAnimation();
	}
	
	public object Data
	{
		get{ return data; }
	}

	public event AnimationCompleteEventHandler AnimationCompleteEvent = null;
}
