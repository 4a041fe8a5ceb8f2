/*
 * Serializable preset chosen by orientation and aspect; an INVALID aspect marks the
 * orientation-wide fallback.
 */
using UnityEngine;

[System.Serializable]
public class TransitionData 
{
	public ScreenOrientation orientation;
	public AspectType aspect;
	public GameObject parent;
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 scale;	
}
