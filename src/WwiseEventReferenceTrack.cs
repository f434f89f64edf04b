/*
 * Timeline track that binds to a ReferenceKeeper, holds WwiseEventReferenceClip clips and mixes
 * them with a WwiseEventReferenceMixerBehaviour sized to the clip count.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


[TrackColor(0.9485294f, 0.6926382f, 0.02092346f)]
[TrackClipType(typeof(WwiseEventReferenceClip))]
[TrackBindingType(typeof(ReferenceKeeper))]
public class WwiseEventReferenceTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<WwiseEventReferenceMixerBehaviour>.Create(graph, inputCount);
    }
}
