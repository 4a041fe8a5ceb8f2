/*
 * Extension methods that play an Animator state and wait for it to finish, as coroutines that
 * callers yield on or that run on Coroutiner with a callback. The waits that take a state name
 * first wait for layer 0 to enter that state, or to restart it when it is already current and
 * finished. They then wait until its normalizedTime reaches 1. Each stage gives up after the
 * Animation.Timeout tweak and reports an error event. PlayDefault instead hooks a handler to a
 * BaseStateMachineBehaviour's state exit.
 */
using TelmeVan.Development;
using TelmeVan.Development.MCM;

using com.pellano.slingo.analytics;
using com.pellano.slingo.events;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TelmeVan.Core;

public static class AnimatorExtensions
{
    private const string BASE_LAYER = "Base Layer";

    public static IEnumerator PlayAnimatorState( this Animator animator, Enum state )
    {
        yield return PlayAnimatorState(animator, state, BASE_LAYER);
    }

    public static IEnumerator PlayAnimatorState( this Animator animator, Enum state, string layer )
    {
        if ( animator == null ) yield break;

        // Builds the full path; layer "Base Layer" and enum value Idle give "Base Layer.Idle",
        // which WaitAnimatorFinish hashes to compare with fullPathHash.
        string stateName = layer + "." + state.ToString();
        animator.Play( stateName );
        yield return Coroutiner.StartCoroutine( WaitAnimatorFinish( animator, stateName ));
    }

    public static IEnumerator PlayAnimatorState( this Animator animator, string stateName, string layerName, Action onComplete = null )
    {
        if ( animator == null ) yield break;

        var animName = layerName + "." + stateName;
        animator.Play( animName );
        // The overload called below takes no state name, so one frame passes first so that the
        // state set by Play is current when its normalizedTime is read.
        yield return null;
        yield return Coroutiner.StartCoroutine( WaitAnimatorFinish( animator ));
        if ( onComplete != null ) onComplete();
    }

    public static void PlayAnimator( this Animator animator, string stateName, Action onComplete )
    {
        Coroutiner.StartCoroutine( PlayAnimatorState( animator, stateName, BASE_LAYER, onComplete ) );
    }

    public static void PlayAnimator( this Animator animator, string stateName, string trigger, Action onComplete )
    {
        // stateName goes straight to WaitAnimatorFinish, so it must be the full path such as "Base
        // Layer.Name" to match fullPathHash.
        animator.SetTrigger( trigger );
        Coroutiner.StartCoroutine( PlayAnimatorCoroutine( animator, stateName, onComplete ) );
    }

    private static IEnumerator PlayAnimatorCoroutine( Animator animator, string stateName, Action onComplete )
    {
        yield return Coroutiner.StartCoroutine( WaitAnimatorFinish( animator, stateName ) );
        if ( onComplete != null ) onComplete();
    }

    public static IEnumerator WaitAnimatorFinish( this Animator animator, string stateName)
    {
        if ( animator == null ) yield break;

        float time = Time.time;
        float timeout = Tweaks.GetFloat("Animation.Timeout", 5f);

        int stateNameHash = Animator.StringToHash( stateName );
        // Only layer 0 is read, whichever layer the state was played on.
        int currentStateHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        
        // If the state is already current and finished (normalizedTime 1 or more), wait for it to
        // restart; a normalizedTime below 1 passes straight through.
        if ( currentStateHash == stateNameHash )
        {
            float preAnimNormalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            while ( preAnimNormalizedTime >= 1f )
            {
                if(Time.time - time >= timeout)
                {
                    string assetName = "anim";
                    if(animator != null && animator.gameObject != null)
                    {
                        assetName = animator.gameObject.name; // add asset name to analytics event
                    }
                    DrareVanManager.Instance.ErrorEvent("timeout", "Animation.Animator.Timeout." + assetName + ".state." + stateName + ".preAnimNormalizedTime." +  preAnimNormalizedTime);
                    // Timing out ends the whole wait and skips the later stages.
                    yield break;
                }
                yield return null;
                
                preAnimNormalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
        }
        else
        {
            // Otherwise wait until the current state on layer 0 becomes the named one.
            while ( currentStateHash != stateNameHash )
            {
                if(Time.time - time >= timeout)
                {
                    string assetName = "anim";
                    if(animator != null && animator.gameObject != null)
                    {
                        assetName = animator.gameObject.name; // add asset name to analytics event
                    }
                    DrareVanManager.Instance.ErrorEvent("timeout", "Animation.Animator.Timeout." + assetName + ".state." + stateName + ".currentStateHash." + currentStateHash);
                    yield break;
                }
                yield return null;

                currentStateHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            }
        }

        // The timer restarts here, so the full wait can last up to twice the timeout, about 10
        // seconds with the 5-second default.
        time = Time.time;
        float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // normalizedTime counts loops, so a looping state ends this wait after its first cycle; a
        // disabled or destroyed animator ends it as well.
        while ( normalizedTime < 1f && animator != null && animator.enabled )
        {
            if(Time.time - time >= timeout)
            {
                string assetName = "anim";
                if(animator != null && animator.gameObject != null)
                {
                    assetName = animator.gameObject.name; // add asset name to analytics event
                }
                DrareVanManager.Instance.ErrorEvent("timeout", "Animation.Animator.Timeout." + assetName + ".state." + stateName + ".normalizedTime." +  normalizedTime);
                yield break;
            }
            yield return null;

            if ( animator != null )
                normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
    }

    /// <summary>
    /// Waits only for whatever state is current on layer 0 to reach normalizedTime 1, or for the
    /// animator to be disabled, under a single timeout.
    /// </summary>
    public static IEnumerator WaitAnimatorFinish ( this Animator animator)
    {
        float time = Time.time;
        float timeout = Tweaks.GetFloat("Animation.Timeout", 5f);

        time = Time.time;
        float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        while ( normalizedTime < 1f &&  animator.enabled)
        {
            if(Time.time - time >= timeout)
            {
                string assetName = "anim";
                if(animator != null && animator.gameObject != null)
                {
                    assetName = animator.gameObject.name; // add asset name to analytics event
                }
                DrareVanManager.Instance.ErrorEvent("timeout", "Animation.Animator.Timeout." + assetName + ".state.normalizedTime." +  normalizedTime);
                yield break;
            }
            yield return null;
            normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
    }

    public static void PlayDefault( this Animator animator, BaseStateMachineBehaviour.StateEventHandler onComplete)
    {
        // Nothing is played here; activating the object lets the Animator run from its default
        // state.
        animator.gameObject.SetActive(true);
     
        // GetBehaviour returns the first BaseStateMachineBehaviour on the controller; the handler
        // is never removed here, so it runs on each state exit that behaviour reports until its
        // OnDisable clears the events.
        BaseStateMachineBehaviour behaviour = animator.GetBehaviour<BaseStateMachineBehaviour>();

        if(behaviour != null)
        {
            behaviour.OnStateExited += onComplete;
        }
        else
        {
            throw new Exception( "Behaviour is null" );
        }
    }
}
