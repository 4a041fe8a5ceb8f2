using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class AnimationUtils
{
	public const float TIMEOUT = 5f;

	/// <summary>
	/// Plays the tween and wait.
	/// </summary>
	/// <returns>The tween and wait.</returns>
	/// <param name="mono">Mono.</param>
	/// <param name="component">Component.</param>
	/// <param name="id">Identifier.</param>
	public static IEnumerator PlayTweenAndWait( MonoBehaviour mono, HOTweenComponent component, string id )
	{
		if( component == null )
		{
			yield break;
		}

		Tweener theTween = component.generatedTweeners.Find( t => t.id == id );

		theTween.Restart();

        yield return mono.StartCoroutine(theTween.WaitForCompletion());
	}
}
