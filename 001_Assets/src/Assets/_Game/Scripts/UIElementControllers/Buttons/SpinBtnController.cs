/*
 * Drives the spin button. It plays the construct animation after a 1.2 second delay at start,
 * deconstructs on game completion, and turns clicks into spin-button-click and spin events. Two
 * flags gate it: isEnabled holds what the game asks for through IsEnabled, and isBlocked is set
 * for the length of an auto-daub pass. While blocked, setting IsEnabled only stores the value;
 * when auto-daub completes, the stored value is reapplied so the pending animation and
 * SpinLoadEvent happen then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.audio;
using com.pellano.slingo.events;

public class SpinBtnController : GameElementController
{
    public Animator								 ConstructAnimator;
    public Animator                              SpinButtonAnimator;
    public GameObject                            SpinButton;
    public Animator                              FreeSpinAnimator;

	/// <summary>
	/// PlayConstructAnim waits this long before firing the construct trigger.
	/// </summary>
	protected override float					 ConstructDelay			{ get { return 1.2f; } }

    private bool                                 isBlocked;
    private bool                                 isEnabled;
    private string                               constructAnimLabel		= "Base Layer.SpinButtonAnimationParent";
    private string                               deconstructAnimLabel     = "Base Layer.SpinButtonAnimationParentReverse";
    public enum SpinButtonAnim {Idle, Disabled, LoadBall_Inactive, LoadBall_EnableSpin, SpinIncentive}

    private void Awake()
    {
		// Kept hidden until PlayFreeSpinsAnim shows it for a single play.
		FreeSpinAnimator.gameObject.SetActive(false);
    }

	protected override IEnumerator PlayConstructAnim()
    {
		yield return new WaitForSeconds(ConstructDelay);

		ConstructAnimator.enabled = true;
		ConstructAnimator.SetTrigger("TriggerConstruct");
		// Waits for the construct state to finish before moving the button to SpinIncentive, then
		// disables the animator so it stops updating.
		yield return StartCoroutine(ConstructAnimator.WaitAnimatorFinish(constructAnimLabel));

        yield return StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.SpinIncentive, "Base Layer"));
		ConstructAnimator.enabled = false;
        Animator aa = new Animator();
    }

    private IEnumerator DeconstructAnim()
    {
		ConstructAnimator.enabled = true;
        ConstructAnimator.SetTrigger("TriggerDeconstruct");
		yield return StartCoroutine(ConstructAnimator.WaitAnimatorFinish(deconstructAnimLabel));
		ConstructAnimator.enabled = false;
    }

	private void OnEnable()
	{
		EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
        EventDispatcher.AddListener(SlingoEventType.AUTODAUB_START, OnAutoDaubStart);
        EventDispatcher.AddListener(SlingoEventType.AUTODAUB_COMPLETE, OnAutoDaubComplete);
		
	    // The click handler is added here and removed in OnDisable, so re-enabling the object does
	    // not add a second handler.
	    if (!ObjectUtils.IsNull(SpinButton))
	    {
	        UIEventListener.Get(SpinButton).onClick += OnSpinButtonClick;
	    }
	}

	private void OnDisable()
	{
		EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
        EventDispatcher.RemoveListener(SlingoEventType.AUTODAUB_START, OnAutoDaubStart);
        EventDispatcher.RemoveListener(SlingoEventType.AUTODAUB_COMPLETE, OnAutoDaubComplete);

		if (SpinButton != null)
        {
            UIEventListener.Get(SpinButton).onClick -= OnSpinButtonClick;
        }
    }
	
	private void OnGameComplete(IEvent e)
	{
		StartCoroutine(DeconstructAnim());
	}

    public IEnumerator PlayFreeSpinsAnim()
    {
        yield return new WaitForSeconds(.5f);
		FreeSpinAnimator.gameObject.SetActive(true);
        FreeSpinAnimator.Play("FreeSpinPlay");
	    yield return StartCoroutine(FreeSpinAnimator.WaitAnimatorFinish("FreeSpinPlay"));
		FreeSpinAnimator.gameObject.SetActive(false);
    }

	public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }

        set
        {
            // The value is stored even while blocked, so OnAutoDaubComplete can replay it.
            isEnabled = value;
            if (!isBlocked)
            {
                if (isEnabled)
                {
                    // In InitState the enable animation is skipped, but SpinLoadEvent still fires.
                    if (SlingoKingdom.instance.GameStateMachine.CurrentStateId != "InitState")
                    {
                        Debug.Log("PlayEnableSequence");
                        StartCoroutine(PlayEnableSequence());
                    }
                    EventDispatcher.TriggerEvent(new SpinLoadEvent());
                }
                else
                {
                    StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.LoadBall_Inactive, "Base Layer"));
                }
            }
        }
    }

	public void SlingoramaClick()
	{
		StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.Disabled, "Base Layer"));
	}

    // Play special anim if we are going from no spins left to click-to-lock to not (get out of the way of win moment)
    IEnumerator PlayEnableSequence()
    {
        yield return StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.LoadBall_EnableSpin, "Base Layer"));
        yield return StartCoroutine(SpinButtonAnimator.WaitAnimatorFinish("Base Layer." + SpinButtonAnim.LoadBall_EnableSpin.ToString()));
        // Rechecks isEnabled after the enable animation, since a click during it may have disabled
        // the button; the idle state is then skipped.
        if (isEnabled)
        {
            yield return StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.Idle, "Base Layer"));
        }
    }

    private void OnSpinButtonClick(GameObject go)
    {
        if (isEnabled && !isBlocked)
        {
            EventDispatcher.TriggerEvent(new SpinButtonClickEvent());
                // The spin type is looked up for the next spin number: with 4 spins recorded it
                // asks for spin 5.
                EventDispatcher.TriggerEvent(new SpinEvent(SlingoKingdom.instance.currentGame.GetSpinTypeForSpin(SlingoKingdom.instance.currentGame.gameData.spins.Count + 1)));
            StartCoroutine(SpinButtonAnimator.PlayAnimatorState(SpinButtonAnim.Disabled, "Base Layer"));
            // Cleared directly rather than through IsEnabled, so no SpinLoadEvent or inactive
            // animation is triggered here.
            isEnabled =  false;

            if (TutorialManager.Instance.IsTutorialConstructed)
            {
                TutorialManager.Instance.PlayNextTutorial();
            }
        }
    }

    private void OnAutoDaubStart(IEvent evt)
    {
        isBlocked = true;
    }

    private void OnAutoDaubComplete(IEvent evt)
    {
        isBlocked = false;
        // Reassigning the stored value through the setter replays the enable or inactive path now
        // that the block is lifted.
        this.IsEnabled = isEnabled;
    }


    private void TouchSpinButton(){
		TouchUtils.CreateTouch(SpinButton.transform.position);
	}
}
