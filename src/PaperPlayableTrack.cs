/*
 * Timeline track that takes PaperPlayableClip clips, binds to a Paper, and builds a
 * PaperPlayableMixerBehaviour with one input per clip to drive that Paper.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(PaperPlayableClip))]
[TrackBindingType(typeof(Paper))]
public class PaperPlayableTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<PaperPlayableMixerBehaviour>.Create(graph, inputCount);
    }

    public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
    {
        base.GatherProperties(director, driver);
    }
}
