/*
 * Shows and hides an animated set of golden balls when extra spins begin and end. While the object
 * is enabled it listens for the enter and exit events. On enter it shows the children and fires
 * the Enter trigger. On exit it fires Exit, waits for the BallOut state to finish, then switches
 * the Animator off and hides the children again.
 */
using System.Collections;
using UnityEngine;
using com.pellano.slingo.events;


public class ExtraGoldenBallsController : MonoBehaviour {

    private Animator goldBallAnimator;

    public void Start() {
        Initialize();
    }

    public void Initialize() {

        goldBallAnimator = GetComponent<Animator>();

        if (!goldBallAnimator) {
            Debug.LogError("Could not find animator!");
        }

            // Starts hidden with the Animator off, so nothing plays before extra spins begin.
            NGUITools.SetActiveChildren(goldBallAnimator.gameObject, false);
            goldBallAnimator.enabled = false;
    }

    private void OnEnable() {
        EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_ENTER, OnExtraSpinsEnter);
        EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_EXIT, OnExtraSpinsExit);
    }

    private void OnDisable() {
        EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_ENTER, OnExtraSpinsEnter);
        EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_EXIT, OnExtraSpinsExit);
    }

    private void OnExtraSpinsEnter(IEvent e) {
        StartCoroutine(ExtraSpinsEnter());
    }

    private IEnumerator ExtraSpinsEnter() {

        NGUITools.SetActiveChildren(goldBallAnimator.gameObject, true);
        goldBallAnimator.enabled = true;
        goldBallAnimator.SetTrigger("Enter");
        yield return null;
    }

    private void OnExtraSpinsExit(IEvent e) {
        StartCoroutine(ExtraSpinsExit());
    }

    private IEnumerator ExtraSpinsExit() {

        goldBallAnimator.enabled = true;
        goldBallAnimator.SetTrigger("Exit");
        // Waiting here keeps the balls visible until the exit animation has played out.
        yield return StartCoroutine(goldBallAnimator.WaitAnimatorFinish("Base Layer.BallOut"));

        goldBallAnimator.enabled = false;

        NGUITools.SetActiveChildren(goldBallAnimator.gameObject, false);


    }
}
