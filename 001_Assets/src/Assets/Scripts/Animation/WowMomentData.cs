/*
 * Inspector entry pairing an animation type with its animators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class WowMomentData
{
    public WildAnimationType Type;
    public List<Animator> Animators;
}
