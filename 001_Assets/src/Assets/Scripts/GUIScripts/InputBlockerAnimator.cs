/*
 * Plays the blocker's "Construct" tween 2.05 seconds after Start and its "Deconstruct" tween 2.05
 * seconds after a GAME_COMPLETE event, each only when PlayAnims is true. The GAME_COMPLETE
 * listener is held only while the component is enabled.
 */
using System.Collections;
using UnityEngine;
using com.pellano.slingo.events;

public class InputBlockerAnimator : MonoBehaviour
{
	/// <summary>
	/// Read when each coroutine begins, so it has to be set before Start runs to affect the
	/// construct tween.
	/// </summary>
	[HideInInspector]
	public bool PlayAnims = true;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(PlayConstructAnims());
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	IEnumerator PlayConstructAnims()
	{
		
		if(PlayAnims) {
			
			yield return new WaitForSeconds(2.05f);
			
			HOTweenComponent hotween = gameObject.GetComponent<HOTweenComponent>();
			
			if(hotween != null) {
				
				// A missing component or tween id skips the construct animation without error.
				Holoville.HOTween.Tweener pwupTween = hotween.generatedTweeners.Find(t => t.id == "Construct");
				
				if(pwupTween != null) {
					pwupTween.GoToAndPlay(0.0f);
				}
			}
		}
		else {
			yield return null;	
		}
	}
	
	IEnumerator PlayDeconstructAnims()
	{
		if(PlayAnims) {
		
			yield return new WaitForSeconds(2.05f);
			
			HOTweenComponent hotween = gameObject.GetComponent<HOTweenComponent>();
			Holoville.HOTween.Tweener pwupTween = hotween.generatedTweeners.Find(t => t.id == "Deconstruct");
			
			pwupTween.GoToAndPlay(0.0f);
		}
		else {
			yield return null;	
		}
	}
	
	void OnEnable() {
		EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
	}
	
	void OnDisable() {
		EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
	}
	
	void OnGameComplete(IEvent e) {
		
		
		StartCoroutine(PlayDeconstructAnims());
	}
}
