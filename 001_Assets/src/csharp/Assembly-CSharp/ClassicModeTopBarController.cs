/*
 * Animates the classic-mode top bar in when play starts and out when the game completes. Awake
 * disables the bar's parent UIPanel only in the ClassicMode scene; PlayConstructAnim waits
 * ConstructDelay, re-enables the panel and plays the construct animation. A GAME_COMPLETE event
 * starts the reverse animation. The animator is enabled only while an animation plays.
 */
using UnityEngine;
using System.Collections;
using com.pellano.slingo.events;

public class ClassicModeTopBarController : GameElementController
{
    public Animator animator;

    /// <summary>
    /// One second before the construct animation starts in PlayConstructAnim.
    /// </summary>
    protected override float ConstructDelay
    {
        get
        {
            return 1.0f;
        }
    }

    private void Awake()
    {
        var keepDisabled = true;

        if (Application.loadedLevelName == SceneMode.ClassicMode.ToString())
        {
            keepDisabled = false;
        }

        // In the ClassicMode scene the panel stays hidden until PlayConstructAnim enables it; in
        // other scenes it is enabled.
        animator.transform.parent.GetComponent<UIPanel>().enabled = keepDisabled;
    }

    protected override IEnumerator PlayConstructAnim()
    {
        yield return new WaitForSeconds(ConstructDelay);

        animator.transform.parent.GetComponent<UIPanel>().enabled = true;
        animator.enabled = true;
        animator.SetTrigger("TriggerConstruct");
        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.TopBarClassicMode"));
        // Turned off after each animation so the animator stops driving the bar until the next
        // trigger.
        animator.enabled = false;
    }

    IEnumerator DeconstructAnim()
    {
        animator.enabled = true;
        animator.SetTrigger("TriggerDeconstruct");
        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.TopBarClassicModeReverse"));
        animator.enabled = false;
    }

    #region MonoBehaviour

    /// <summary>
    /// Listens only while enabled; OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
    }

    private void OnDisable()
    {
        EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
    }

    #endregion

    private void OnGameComplete(IEvent e)
    {
        StartCoroutine(DeconstructAnim());
    }
}
