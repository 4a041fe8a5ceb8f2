/*
 * Fires the Win trigger on the animator when the component starts.
 */
using UnityEngine;

public class WinMomentController : MonoBehaviour {

    public Animator WinLoseAnimator;
	
	public void Start () {
        WinLoseAnimator.SetTrigger("Win");
	}
}
