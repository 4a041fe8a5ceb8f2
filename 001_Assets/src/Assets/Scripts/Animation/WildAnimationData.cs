/*
 * Inspector settings choosing a wild animation's prefab, Animator sequence and score display.
 */
using UnityEngine;

[System.Serializable]
public class WildAnimationData
{
    public WildAnimationType type;
    public GameObject prefab;
    public string sequence;
    public bool showScore;
}
