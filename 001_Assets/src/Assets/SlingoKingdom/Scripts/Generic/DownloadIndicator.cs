/*
 * Fires fade-in and fade-out animator triggers, using a showing flag so a repeated call in the
 * same state fires nothing.
 */
using UnityEngine;

public class DownloadIndicator : MonoBehaviour {
	public Animator animator;

	private enum AnimTriggers {
		FadeIn,
		FadeOut,
	}
	
	private bool showing = false;
	
	public void FadeIn() {
		if (!showing) {
			animator.SetTrigger(AnimTriggers.FadeIn.ToString());
			showing = true;
		}
	}
	public void FadeOut() {
		if (showing) {
			animator.SetTrigger(AnimTriggers.FadeOut.ToString());
			showing = false;
		}
	}
}
