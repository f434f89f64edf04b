/*
 * Timeline clip asset that builds its playable from a copy of the serialized template behaviour;
 * reporting no clip caps turns off blending, looping and speed options.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


[System.Serializable]
public class PaperPlayableClip : PlayableAsset, ITimelineClipAsset
{
    public PaperPlayableBehaviour template = new PaperPlayableBehaviour();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<PaperPlayableBehaviour>.Create(graph, template);
    }
}
