/*
 * Timeline clip asset naming a Wwise event and an exposed scene object. CreatePlayable builds the
 * behaviour from the template, then fills in the event name and the object resolved through the
 * graph's resolver.
 */
using System;

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


[Serializable]
public class WwiseEventReferenceClip : PlayableAsset, ITimelineClipAsset
{
    public string eventName;

    public ExposedReference<GameObject> gameObject;

    public WwiseEventReferenceBehaviour template = new WwiseEventReferenceBehaviour();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<WwiseEventReferenceBehaviour>.Create(graph, template);
        var behaviour = playable.GetBehaviour();

        behaviour.eventName = eventName;
        // An ExposedReference stores only an ID; Resolve looks it up in the resolver's reference
        // table and gives null if nothing is set.
        behaviour.gameObject = this.gameObject.Resolve(graph.GetResolver());

        return playable;
    }
}
