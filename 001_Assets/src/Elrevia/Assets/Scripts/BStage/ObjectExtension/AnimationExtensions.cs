/*
 * Extension methods that play a legacy Animation and call back when it ends. PlayAnimation starts
 * a coroutine on Coroutiner, which activates the object and restarts the clip, either the default
 * or a named one through PlayQueued. Only when a callback is given does it poll isPlaying each
 * frame until the clip stops or a tweakable timeout passes. It then stops the animation and calls
 * back.
 */
using TelmeVan.Debugging;

using System;
using System.Collections;
using UnityEngine;

using TelmeVan.Core;
using TelmeVan.Development;
using TelmeVan.Development.MCM;
using com.pellano.slingo.analytics;
using com.pellano.slingo.events;

public static class AnimationExtensions
{
    public static void PlayAnimation( this Animation animation, Action onComplete )
    {
        Coroutiner.StartCoroutine( PlayAnimationCoroutine( animation, null, onComplete ) );
    }

    public static void PlayAnimation( this Animation animation, String animationId, Action onComplete )
    {
        Coroutiner.StartCoroutine( PlayAnimationCoroutine( animation, animationId, onComplete ) );
    }

    private static IEnumerator PlayAnimationCoroutine( Animation animation, String animationId, Action onComplete )
    {
        if ( ObjectUtils.IsNull(animation, "animation") || ObjectUtils.IsNull(animation.gameObject, "animation.gameObject") )
        {
            // With a missing animation or object, the callback runs at once, so callers waiting on
            // it still continue.
            if ( !ObjectUtils.IsNull( onComplete ) )
            {
                onComplete();
            }
        }
        else
        {
            animation.gameObject.SetActive( true );
            // Stop first, so the clip starts from its beginning rather than continuing a run
            // already in progress.
            animation.Stop();

            if(animationId == null)
                animation.Play();
            else    
                animation.PlayQueued(animationId);

            if ( onComplete != null )
            {
                yield return Coroutiner.StartCoroutine( WaitForAnimation( animation ) );
                animation.Stop();
                onComplete();
            }
        }
    }

    private static IEnumerator WaitForAnimation( Animation animation )
    {
        if ( animation == null ) yield break;

        float time = Time.time;
        // The timeout comes from the Animation.Timeout tweak, 5 seconds by default; on expiry an
        // error event naming the object is reported and the wait ends, so onComplete still runs.
        float timeout = Tweaks.GetFloat("Animation.Timeout", 5f);
        // The do-while yields at least one frame before isPlaying is first tested.
        do
        {
            if(Time.time - time >= timeout)
            {
                string assetName = "anim";
                if(animation != null && animation.gameObject != null)
                {
                    assetName = animation.gameObject.name; // add asset name to analytics event
                }
                DrareVanManager.Instance.ErrorEvent("timeout", "Animation.Unity.Timeout." + assetName);
                yield break;
            }
            yield return null;
        }
        while( animation.isPlaying );
    }
}
