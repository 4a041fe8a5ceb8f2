/*
 * Adds a transition effect to enemy state changes. It fires the Animator "Transition" trigger,
 * shows a sprite animation that hides itself when finished, and applies the base sprite change
 * only after waitTime seconds.
 */
using System.Collections;
using UnityEngine;


public class PVEDevilController : PVEEnemyController
{
	public UISpriteAnimation spriteAnimation;
	public Animator animator;
	public float waitTime = 0.5f;

	#region Mono Messages
	protected override void Start ()
	{
		base.Start();
		spriteAnimation.gameObject.SetActive(false);
	}

	void Update ()
	{
	
	}
	#endregion

	public override void ChangeState (PVEEnemyState state)
	{
		StartCoroutine(ChangeStateCoroutine(state));
	}


	IEnumerator ChangeStateCoroutine (PVEEnemyState state)
	{
		if (animator != null)
		{
			animator.SetTrigger("Transition");
		}

		if (spriteAnimation != null)
		{
			spriteAnimation.gameObject.SetActive(true);
			// The sprite animation runs on its own. OnAnimationFinished hides it again,
			// independently of the waitTime delay.
			StartCoroutine(spriteAnimation.PlayWithCallback(OnAnimationFinished));
		}

		yield return new WaitForSeconds(waitTime);

		base.ChangeState (state);
	}

	void OnAnimationFinished()
	{
		if (spriteAnimation != null)
		{
			spriteAnimation.gameObject.SetActive(false);
		}
	}
}
