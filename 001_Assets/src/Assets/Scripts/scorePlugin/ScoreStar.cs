/*
 * Lights a star by playing its sprite animations one after another, and resets them when it is
 * turned off.
 */
using UnityEngine;
using System.Collections;

public class ScoreStar : MonoBehaviour 
{
	public System.Collections.Generic.List<UISpriteAnimation> stars;
	bool isOn;
	
	float baseDelay = 0.5f;
	
	public void Initialize(Vector3 position)
	{
		transform.localPosition = position;
		TurnOff();
	}
	
	public void Initialize()
	{
		TurnOff();
	}
	
	public void TurnOn()
	{
		// This guard stops repeated TurnOn calls from restarting the animations.
		if (isOn) return;
		
		for(int i = 0; i < stars.Count; i++)
		{
			StartCoroutine(PlayStarAnimation(i));
		}
		
		isOn = true;
	}
	
	public void TurnOff()
	{
		BroadcastMessage("Reset");
		isOn = false;
	}
	
	IEnumerator PlayStarAnimation(int starIndex)
	{
		// Each sprite waits its index times 0.5 s, so index 2 starts after 1 s.
		yield return new WaitForSeconds((starIndex * baseDelay));
		stars[starIndex].StartCoroutine(stars[starIndex].Play());
	}
}
