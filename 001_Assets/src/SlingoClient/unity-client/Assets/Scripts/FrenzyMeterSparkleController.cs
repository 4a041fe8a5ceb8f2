/*
 * Gives each sparkle sprite a looping tween that pulses its size to zero and back, created paused
 * under the sprite's name as its HOTween id. Play and Stop then resume or pause those tweens by
 * id. InitSparkles must run first; FrenzyMeterController calls it during Initialize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using Holoville.HOTween;
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;

public class FrenzyMeterSparkleController : MonoBehaviour
{
    public List<UISprite> sparkles;
    public bool isPlaying;

    void Start()
    {
        isPlaying = false;
    }

   
    public void InitSparkles()
    {
        for (int i = 0; i < sparkles.Count; i++)
        {
            // Random duration and start delay give each sprite its own timing.
            float duration = UnityEngine.Random.Range(0.5f, 2f);
            float delay = UnityEngine.Random.Range(0f, 5f);
            // Loops(-1) repeats forever and Yoyo reverses each pass. Because the id is the sprite
            // name, HOTween.Play or Pause on that id affects every tween sharing the name.
            HOTween.To(sparkles[i], duration, new TweenParms()
                .Id(sparkles[i].name)
                .Prop("width", 0)
                .Prop("height", 0)
                .Loops(-1, LoopType.Yoyo)
                .Delay(delay)
                .Pause());
        }
    }
    public void PlaySparkles()
    {

        // The isPlaying guard makes repeated calls in the same state do nothing.
        if (!isPlaying)
        {
            isPlaying = true;
            for (int i = 0; i < sparkles.Count; i++)
            {
                HOTween.Play(sparkles[i].name);
            }
        }
    }

    public void StopSparkles()
    {
        if (isPlaying)
        {
            isPlaying = false;
            for (int i = 0; i < sparkles.Count; i++)
            {
                HOTween.Pause(sparkles[i].name);
            }
        }
    }

}
