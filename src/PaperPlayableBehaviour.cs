/*
 * Per-clip Timeline data: the animation name a Paper track plays.
 */
using System;

using UnityEngine;
using UnityEngine.Playables;


[Serializable]
public class PaperPlayableBehaviour : PlayableBehaviour
{
    public string animationName;
}
