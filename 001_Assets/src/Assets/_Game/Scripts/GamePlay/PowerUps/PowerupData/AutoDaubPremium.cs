/*
 * An auto-daub powerup that spends its instance and turns on the UI particles as soon as it
 * begins. After each spin ends, it runs the matrix controller's auto-daub in a coroutine and
 * announces start and completion with dispatcher events. Rocket start and complete events bracket
 * a blocked period: spin ends during it are ignored, and rocket completion runs the skipped
 * auto-daub. The isAutoDaubing flag stops overlapping requests from running two passes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo.audio;
using com.pellano.slingo.events;
using com.pellano.slingo.states;

using Core = TelmeVan.Core;

namespace com.pellano.slingo.data.powerups
{
public class AutoDaubPremium : Powerup
{
	public override PowerupType Type { get { return PowerupType.PUP_AUTO_DAUB; } }

	private bool isPowerupBlocked;
	private bool isAutoDaubing;

	public AutoDaubPremium()
	{
		// Marks this powerup as needing pre-game setup; DonePreGameBegin is called half a second
		// after the intro animation completes.
		preGameBegin = true;
		isAutoDaubing = false;
	}

	public override void Begin()
    {
        base.Begin();
        AudioManager.instance.Play("GSKPwrupAutoDaubSelect");
        ConsumeInstance();
        UIManager.instance.SetAutoDaubParticlesActive(true);

		EventDispatcher.AddListener(SlingoEventType.ROCKET_START, OnRocketStart);
		EventDispatcher.AddListener(SlingoEventType.ROCKET_COMPLETE, OnRocketComplete);
        EventDispatcher.AddListener(SlingoEventType.SPIN_END, OnSpinEnd);
    }

    public override void End()
    {
		UIManager.instance.SetAutoDaubParticlesActive(false);
		base.End();
    }

    public override void Destroy()
    {
        base.Destroy();
        EventDispatcher.RemoveListener(SlingoEventType.ROCKET_START, OnRocketStart);
        EventDispatcher.RemoveListener(SlingoEventType.ROCKET_COMPLETE, OnRocketComplete);
        EventDispatcher.RemoveListener(SlingoEventType.SPIN_END, OnSpinEnd);
    }

    private IEnumerator PauseForIntroAnim()
    {
        yield return new WaitForSeconds(1.0f);
        DonePreGameBegin();
    }

    public override bool IsUseable() { return true; }

    private IEnumerator AutoDaub()
    {
		// A request that arrives while a pass is running returns at once and is not queued.
		if (!isAutoDaubing)
		{
			isAutoDaubing = true;
			// Waits frame by frame until no minigame is playing before daubing.
			while (UIManager.instance.matrixController.IsPlayingMinigame)
			{
				yield return null;
			}

			EventDispatcher.TriggerEvent(new AutoDaubStartEvent());
			// The completion event fires only after the matrix controller's AutoDaub coroutine,
			// given 0.3, has finished.
			yield return Core.Coroutiner.StartCoroutine(UIManager.instance.matrixController. AutoDaub(.3f));
			EventDispatcher.TriggerEvent(new AutoDaubCompleteEvent());
			isAutoDaubing = false;
		}
    }

    protected void OnSpinEnd(IEvent e)
    {
        if (!isPowerupBlocked)
        {
			Coroutine autoDaub = Core.Coroutiner.StartCoroutine(AutoDaub());
        }
    }

    private void OnRocketStart(IEvent evt)
    {
		isPowerupBlocked = true;
    }
	
    private void OnRocketComplete(IEvent evt)
    {
		isPowerupBlocked = false;
		Core.Coroutiner.StartCoroutine(AutoDaub());
    }

    public override void OnIntroAnimationComplete()
    {
        Core.Coroutiner.StartCoroutine(DelayDonePregameBegin(0.5f));
    }

	private IEnumerator DelayDonePregameBegin(float delay){
		yield return new WaitForSeconds(delay);
		DonePreGameBegin();
	}
}
}
