/*
 * Checks layer 0 of this object's Animator for the reverse state; when it is there, it raises
 * MatrixDeconstructCompleteEvent through EventDispatcher and disables the Animator, which stops
 * further updates.
 */
using UnityEngine;
using com.pellano.slingo.events;

public class MatrixAnimationController : MonoBehaviour 
{
    public void ReverseAnimationEndReached()
    {
        Animator animator = this.gameObject.GetComponent<Animator>();
        if(animator != null)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if(stateInfo.IsName("Base Layer.MatixAnimationParentReverse"))
            {
                Debug.Log("ReverseAnimationEndReached");
                EventDispatcher.TriggerEvent( new MatrixDeconstructCompleteEvent() );
                animator.enabled = false;
            }
        }
    }
}
