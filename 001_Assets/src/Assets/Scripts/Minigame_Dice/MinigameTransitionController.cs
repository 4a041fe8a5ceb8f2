/*
 * Plays the dice drop animation that leads into the dice minigame and blocks input for its whole
 * length. Start hides the dice and records its parent. PlayTransitionSequence runs as a coroutine:
 * it moves the dice into the wild animation panel, chains the start, rotation, curve-move and end
 * animations, then hides the dice and restores its parent.
 */
using System.Collections;
using UnityEngine;
using com.pellano.slingo.events;

public class MinigameTransitionController : MonoBehaviour
{
    public GameObject DiceObject; 
    public Animator dieAnimator;

    private InputBlockerController inputBlockerController;
    private Transform originalParent;

    void Start()
    {
        inputBlockerController = new InputBlockerController(false);

        if (DiceObject != null)
        {
            DiceObject.SetActive(false);
            originalParent = DiceObject.transform.parent;
        }
        else
        {
            Debug.LogError("GameObject is null!");
        }
    }

    public IEnumerator PlayTransitionSequence(ReelItem reelItem)
    {
        inputBlockerController.EnableInputBlocker();

        // The world position is set before reparenting. Assigning transform.parent keeps the world
        // position, so the dice stays over the reel item.
        DiceObject.transform.position = reelItem.transform.TransformPoint(new Vector3(0, 0, 0));

        DiceObject.transform.parent = UIManager.instance.wildAnimationPanel.transform;
        AudioManager.instance.Play("GSKReelDropDice");

        DiceObject.SetActive(true);
        dieAnimator.enabled = true;
        yield return StartCoroutine(dieAnimator.WaitAnimatorFinish("Base Layer.Start"));
        dieAnimator.Play("LoopingRotation");

        AnimationCurveAnim anim = DiceObject.GetComponent<AnimationCurveAnim>();
        // Without this component the sequence goes straight from the start animation to cleanup.
        if (anim != null)
        {
            // The curve animation starts from wherever the dice now sits in its new parent's local
            // space.
            anim.startPosition = new Vector2(DiceObject.transform.localPosition.x, DiceObject.transform.localPosition.y);
            anim.StartAnimation();
            AudioManager.instance.Play("GSKDiceActivate");
            yield return new WaitForSeconds(anim.endTime);

            dieAnimator.Play("End");
            AudioManager.instance.Play("GSKDiceSpinExplo");
            yield return StartCoroutine(dieAnimator.WaitAnimatorFinish("Base Layer.End"));
        }

        dieAnimator.enabled = false;
        DiceObject.SetActive(false);

        if (originalParent != null) 
        {
            DiceObject.transform.parent = originalParent;
        }

        inputBlockerController.DisableInputBlocker();
    }
}
