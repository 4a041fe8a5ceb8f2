/*
 * Serializable lets Unity show and save these fields in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class CupAction
{
	public string	animName;
	public BallPosition ballPosition01;
	public BallPosition ballPosition02;

	public string	sound;
	public float 	length;
}
