/*
 * On Awake, clears any pending "Destruction" trigger on the main camera's Animator, so a trigger
 * set earlier does not fire.
 */
using UnityEngine;

public class GameConstructAnim : MonoBehaviour
{
    // --------------------------------
    // Function
    // --------------------------------
    private void Awake()
    {
        // Reset Animation
        Animator animator = Camera.main.GetComponent<Animator>();
        animator.ResetTrigger("Destruction");
    }

    public void OnGameConstruction()
    {

    }
}
