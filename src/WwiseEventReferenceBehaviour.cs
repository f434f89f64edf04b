/*
 * Per-clip Timeline data: a Wwise event name, an optional emitter object and a played flag.
 */
using System;

using UnityEngine;
using UnityEngine.Playables;


[Serializable]
public class WwiseEventReferenceBehaviour : PlayableBehaviour
{
    public string eventName;
    public GameObject gameObject;
    internal bool isPlayed = false;
}
