/*
 * Tutorial popup that shows one of two animated panels at a time. Configure must run first: it
 * caches the Animator from each parent and hides both. AnimateClaimSequence shows the first panel
 * and plays its state, and AnimateUseSequence shows the second instead. Dismiss requests the pop
 * at once with no fade, then clears all four references, so the animate methods cannot be used
 * afterward.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class JokerPlusTutorialController : BasePopup
{
    // constants
    public static string PrefabPath = "Prefabs/Popups/JokerPlusTutorial";

    public GameObject animParent1;
    public GameObject animParent2;

    // member variables
    private Animator dialogAnimator1;
    private Animator dialogAnimator2;

    public void Configure()
    {
        dialogAnimator1 = animParent1.GetComponent<Animator>();
        dialogAnimator2 = animParent2.GetComponent<Animator>();

        dialogAnimator1.gameObject.SetActive(false);
        dialogAnimator2.gameObject.SetActive(false);
    }

    public void AnimateClaimSequence()
    {
        dialogAnimator1.gameObject.SetActive(true);
        dialogAnimator2.gameObject.SetActive(false);
        dialogAnimator1.Play("Step68Animation");
    }

    public void AnimateUseSequence()
    {
        dialogAnimator1.gameObject.SetActive(false);
        dialogAnimator2.gameObject.SetActive(true);
        dialogAnimator2.Play("Step68cAnimation");
    }
 
    protected override IEnumerator Dismiss()
    {
        PopupManager.Instance.RequestPop(gameObject, true);

        animParent1 = null;
        animParent2 = null;
        dialogAnimator1 = null;
        dialogAnimator2 = null;

        yield break;
    }
}
