/*
 * Plays timelines built in code through a PlayableDirector and checks what the custom tracks do to
 * their bound objects. Director activates a director, assigns the shared TimelineAsset and binds
 * the given track, and the test then calls Play. The paper test reads the bound sheet's state and
 * frame, and the sound test reads the posted event log.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class TimelineTests : EngineTest
{
    readonly TimelineAsset timeline;

    public TimelineTests() => timeline = ScriptableObject.CreateInstance<TimelineAsset>();

    PlayableDirector Director(TrackAsset track, Object binding)
    {
        PlayableDirector director = Make("Director").AddComponent<PlayableDirector>();
        Activate(director.gameObject);
        director.playableAsset = timeline;
        director.SetGenericBinding(track, binding);
        return director;
    }

    [Fact]
    public void PaperTrackSetsTheBoundPapersAnimationAndFrameFromEachClip()
    {
        Paper paper = Demo.Sheet("Guy", default, 2f).GetComponent<Paper>();
        paper.states.Add(Demo.Blank("Walk", 4));
        paper.states.Add(Demo.Blank("Fall", 3, false));
        // Walk and Fall both run at 4 fps, so each frame lasts 0.25 s.
        paper.states[1].fps = paper.states[2].fps = 4f;
        Activate(paper.gameObject);
        var track = timeline.CreateTrack<PaperPlayableTrack>("Guy");
        foreach (string name in new[] { "Walk", "Fall" })
            ((PaperPlayableClip)track.CreateClip<PaperPlayableClip>().asset).template.animationName = name;
        Director(track, paper).Play();

        // 1.3 s into Walk gives 1.3 × 4 = 5.2, frame 5, which wraps to frame 1 of its four.
        Run(1.3f);
        Assert.Equal((paper.GetId("Walk"), 1), (paper.GetStateId(), paper.GetFrame()));
        Run(4.5f);
        Assert.Equal((paper.GetId("Fall"), 2), (paper.GetStateId(), paper.GetFrame()));
        NoExceptions();
    }

    [Fact]
    public void WwiseTrackPostsEachNamedClipsEventOncePerEntryOnItsObjectOrTheDefault()
    {
        var keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        GameObject cam = Make("Camera"), door = Make("Door");
        keeper.cam = cam.AddComponent<Camera>();
        var track = timeline.CreateTrack<WwiseEventReferenceTrack>("Sound");
        // The null-named clip has nothing to post, and only the door clip names an exposed object.
        foreach (string name in new[] { "Play_Door", "Play_Wind", null })
        {
            TimelineClip clip = track.CreateClip<WwiseEventReferenceClip>();
            clip.duration = 1;
            var asset = (WwiseEventReferenceClip)clip.asset;
            asset.eventName = name;
            asset.gameObject.exposedName = name == "Play_Door" ? "door" : null;
        }
        PlayableDirector director = Director(track, keeper);
        // The exposed name resolves through the director to the door; the wind clip has no object
        // and falls back to the keeper's camera.
        director.SetReferenceValue("door", door);
        director.Play();

        Run(1.5f);
        // Seeking back to 0.2 s makes playback enter the clips again, so each named event posts a
        // second time.
        director.time = 0.2;
        Run(2.5f);
        Assert.Equal(new[] { ("Play_Door", door), ("Play_Wind", cam), ("Play_Door", door), ("Play_Wind", cam) },
            AkSoundEngine.Posted.ConvertAll(p => (p.name, p.obj)));
        NoExceptions();
    }
}
