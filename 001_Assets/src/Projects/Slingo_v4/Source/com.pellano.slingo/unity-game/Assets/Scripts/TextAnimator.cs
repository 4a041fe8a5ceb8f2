/*
 * Counts a UILabel's number from its old value to a new one over half a second, and plays the
 * attached scale tween when the value rises. UpdateValue sets the target, and Update moves the
 * count each frame.
 */
using UnityEngine;

public class TextAnimator : MonoBehaviour {
	
	private UILabel Textfield;
	private HOTweenComponent ScaleTween;
	private int FromValue;
	private int ToValue;
	
	private bool Animating;
	
	private float Timer;
	
	private bool Initialized;
	
	
	private void OnEnable()
	{
		Textfield = GetComponent<UILabel>();
		
		if (Textfield == null)
		{
			enabled = false;
			throw new System.Exception( "GameObject \"" + gameObject.name + "\" has a TextAnimator component without an associated UILabel component.  This TextAnimator has been disabled." );
		}
		
		ScaleTween = GetComponent<HOTweenComponent>();
	}
	
	
	private void Update()
	{
		if (Animating)
		{
			Timer = Mathf.Clamp(Timer + Time.deltaTime, 0, 0.5f);
			
			// Timer * 2 maps 0–0.5 s onto 0–1. Going from 100 to 200, after 0.25 s the label shows
			// 150.
			int val = System.Convert.ToInt32( Mathf.Lerp(FromValue, ToValue, Timer * 2f) );
			
			if (Textfield != null) Textfield.text = val.ToString("N0");
			if (Timer >= 0.5f)
				Animating = false;
		}
	}
	
	
	public void UpdateValue(int targetValue, bool animate)
	{
		if (ToValue == targetValue)
			animate = false;
		
		FromValue = ToValue;
		ToValue = targetValue;
		
		Timer = 0;
		
		// The first call never animates, so the label starts at its real value instead of counting
		// up from zero.
		if (animate && Initialized)
		{
			Animating = true;
			
			if (targetValue > FromValue)
				if (ScaleTween != null) ScaleTween.generatedTweeners[0].GoToAndPlay(0);
		}
		else
		{
			if (Textfield != null) Textfield.text = targetValue.ToString("N0");
		}
		
		Initialized = true;
	}
	
}
