// Stand-in for the Unity engine (UnityEngine.Playables and UnityEngine.Timeline): graphs of script
// playables, and a plain timeline (tracks of clips) that a PlayableDirector plays with game time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>What a behaviour learns about the frame being evaluated.</summary>
    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        /// <summary>Weight of the connection that leads to the evaluated playable.</summary>
        public float weight { get; internal set; }
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    /// <summary>Base of script behaviours; every callback does nothing unless overridden.</summary>
    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    /// <summary>One node of a graph: its behaviour, weighted inputs, local time and play state.</summary>
    internal sealed class PlayableNode
    {
        internal static readonly MethodInfo Clone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
        internal readonly PlayableGraph graph;
        internal readonly IPlayableBehaviour behaviour;
        internal readonly Playable[] inputs;
        internal readonly float[] weights;
        internal double time;
        internal bool playing;

        internal PlayableNode(PlayableGraph g, IPlayableBehaviour b, int inputCount)
        {
            graph = g; behaviour = b;
            inputs = new Playable[inputCount];
            weights = new float[inputCount];
        }
    }

    /// <summary>Handle to a node of a PlayableGraph (default: the null playable).</summary>
    public struct Playable
    {
        internal PlayableNode node;
        internal Playable(PlayableNode n) { node = n; }

        public static Playable Null => default;
        /// <summary>A playable without behaviour, used to group inputs.</summary>
        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable(new PlayableNode(graph, null, inputCount));

        public bool IsValid() => node != null;
        public int GetInputCount() => node.inputs.Length;
        public Playable GetInput(int inputIndex) => node.inputs[inputIndex];
        public float GetInputWeight(int inputIndex) => node.weights[inputIndex];
        public void SetInputWeight(int inputIndex, float weight) => node.weights[inputIndex] = weight;
        public double GetTime() => node.time;
        public void SetTime(double value) => node.time = value;

        /// <summary>Connects <paramref name="source"/> to input slot <paramref name="inputIndex"/>.</summary>
        public bool ConnectInput(int inputIndex, Playable source, int sourceOutputIndex, float weight = 0f)
        {
            node.inputs[inputIndex] = source;
            node.weights[inputIndex] = weight;
            return true;
        }
    }

    /// <summary>A playable driven by a behaviour of type T.</summary>
    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private Playable _playable;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Make(graph, new T(), inputCount);

        /// <summary>The behaviour is a shallow copy of <paramref name="template"/> (a new T when null).</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
            => Make(graph, template == null ? new T() : (T)PlayableNode.Clone.Invoke(template, null), inputCount);

        private static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
            => new ScriptPlayable<T> { _playable = new Playable(new PlayableNode(graph, behaviour, inputCount)) };

        public T GetBehaviour() => (T)_playable.node.behaviour;
        public double GetTime() => _playable.GetTime();

        public static implicit operator Playable(ScriptPlayable<T> playable) => playable._playable;

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && !(playable.node.behaviour is T))
                throw new System.InvalidCastException("Playable does not hold a " + typeof(T).Name);
            return new ScriptPlayable<T> { _playable = playable };
        }
    }

    /// <summary>Owner of playables; its resolver answers exposed references.</summary>
    public sealed class PlayableGraph
    {
        private IExposedPropertyTable _resolver;

        public static PlayableGraph Create() => new PlayableGraph();
        public IExposedPropertyTable GetResolver() => _resolver;
        public void SetResolver(IExposedPropertyTable resolver) => _resolver = resolver;
    }

    /// <summary>A table of scene objects by id, through which assets reach scene objects.</summary>
    public interface IExposedPropertyTable
    {
        void SetReferenceValue(string id, Object value);
        Object GetReferenceValue(string id, out bool idValid);
    }

    /// <summary>
    /// An asset's reference to a scene object: the value stored under <see cref="exposedName"/> in the
    /// resolver, else <see cref="defaultValue"/>.
    /// </summary>
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null && !string.IsNullOrEmpty(exposedName))
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid)
                    return value as T;
            }
            return defaultValue as T;
        }
    }

    /// <summary>An asset that builds playables into a graph.</summary>
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        /// <summary>Length in seconds; endless unless the asset knows better.</summary>
        public virtual double duration => double.PositiveInfinity;
    }

    /// <summary>Collects the properties a track drives, for editor preview (nothing to collect here).</summary>
    public interface IPropertyCollector { }

    /// <summary>
    /// Plays a PlayableAsset with game time. For a TimelineAsset each track's mixer gets the object
    /// bound to that track (SetGenericBinding) and the director stops once time passes the last clip.
    /// The director is also the exposed-reference table of its graph (SetReferenceValue).
    /// </summary>
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        public PlayableAsset playableAsset;
        /// <summary>Seconds since the start; Stop resets it to 0.</summary>
        public double time;
        public PlayState state { get; private set; }
        public double duration => playableAsset ? playableAsset.duration : 0;

        private Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();
        private Dictionary<string, Object> _references = new Dictionary<string, Object>();
        private Playable _root;
        private TrackAsset[] _tracks;
        private TimelineClip[][] _clips;

        public void SetGenericBinding(Object key, Object value) => _bindings[key] = value;
        public Object GetGenericBinding(Object key)
            => (object)key != null && _bindings.TryGetValue(key, out Object value) ? value : null;

        public void SetReferenceValue(string id, Object value) => _references[id] = value;
        public Object GetReferenceValue(string id, out bool idValid)
        {
            idValid = _references.TryGetValue(id, out Object value);
            return value;
        }

        /// <summary>Builds the graph from the asset and starts playing from <see cref="time"/>.</summary>
        public void Play()
        {
            if (state == PlayState.Playing || !playableAsset)
                return;
            PlayableGraph graph = PlayableGraph.Create();
            graph.SetResolver(this);
            _root = playableAsset.CreatePlayable(graph, gameObject);
            if (playableAsset is TimelineAsset timeline)
            {
                _tracks = timeline.GetOutputTracks().ToArray();
                _clips = _tracks.Select(t => t.GetClips().ToArray()).ToArray();
            }
            state = PlayState.Playing;
            Visit(_root, p => p.node.behaviour?.OnGraphStart(p));
            // Timeline clips start paused and play only while time is inside them.
            SetPlaying(_root, true, default);
            if (_tracks != null)
                for (int i = 0; i < _tracks.Length; i++)
                    SetPlaying(_root.GetInput(i), true, default);
            else
                Visit(_root, p => SetPlaying(p, true, default));
        }

        /// <summary>Pauses every playing behaviour, drops the graph and rewinds to 0.</summary>
        public void Stop()
        {
            if (state == PlayState.Playing)
                Visit(_root, p => SetPlaying(p, false, default));
            state = PlayState.Paused;
            _root = default;
            _tracks = null;
            _clips = null;
            time = 0;
        }

        private void Update()
        {
            if (state != PlayState.Playing)
                return;
            time += Time.deltaTime;
            if (time >= duration)
            {
                Stop();
                return;
            }
            var info = new FrameData { deltaTime = Time.deltaTime, weight = 1f };
            if (_tracks == null)
            {
                Prepare(_root, info);
                Process(_root, info, null);
                return;
            }
            for (int i = 0; i < _tracks.Length; i++)
            {
                Playable mixer = _root.GetInput(i);
                for (int j = 0; j < _clips[i].Length; j++)
                {
                    TimelineClip clip = _clips[i][j];
                    bool inside = time >= clip.start && time < clip.end;
                    Playable input = mixer.GetInput(j);
                    mixer.SetInputWeight(j, inside ? 1f : 0f);
                    input.SetTime(System.Math.Max(0.0, time - clip.start));
                    SetPlaying(input, inside, info);
                }
            }
            Prepare(_root, info);
            for (int i = 0; i < _tracks.Length; i++)
                Process(_root.GetInput(i), info, GetGenericBinding(_tracks[i]));
        }

        private static void Visit(Playable p, System.Action<Playable> action)
        {
            if (!p.IsValid())
                return;
            action(p);
            foreach (Playable input in p.node.inputs)
                Visit(input, action);
        }

        private static void SetPlaying(Playable p, bool playing, FrameData info)
        {
            if (!p.IsValid() || p.node.playing == playing)
                return;
            p.node.playing = playing;
            if (playing)
                p.node.behaviour?.OnBehaviourPlay(p, info);
            else
                p.node.behaviour?.OnBehaviourPause(p, info);
        }

        /// <summary>PrepareFrame on playing nodes, outputs before their inputs.</summary>
        private static void Prepare(Playable p, FrameData info)
        {
            if (!p.IsValid() || !p.node.playing)
                return;
            p.node.behaviour?.PrepareFrame(p, info);
            for (int i = 0; i < p.node.inputs.Length; i++)
                Prepare(p.node.inputs[i], new FrameData { deltaTime = info.deltaTime, weight = p.node.weights[i] });
        }

        /// <summary>ProcessFrame on playing nodes, inputs before their outputs, all with one player data.</summary>
        private static void Process(Playable p, FrameData info, object playerData)
        {
            if (!p.IsValid() || !p.node.playing)
                return;
            for (int i = 0; i < p.node.inputs.Length; i++)
                Process(p.node.inputs[i], new FrameData { deltaTime = info.deltaTime, weight = p.node.weights[i] }, playerData);
            p.node.behaviour?.ProcessFrame(p, info, playerData);
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    [System.Flags]
    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TrackColorAttribute : System.Attribute
    {
        public readonly Color color;
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    /// <summary>A clip asset type the track accepts (CreateClip refuses others).</summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : System.Attribute
    {
        public readonly System.Type inspectedType;
        public TrackClipTypeAttribute(System.Type clipClass) { inspectedType = clipClass; }
    }

    /// <summary>The type of object the track is bound to.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : System.Attribute
    {
        public readonly System.Type type;
        public TrackBindingTypeAttribute(System.Type type) { this.type = type; }
    }

    /// <summary>A span [start, start + duration) of a track played by an asset.</summary>
    public class TimelineClip
    {
        public double start;
        public double duration;
        public PlayableAsset asset;
        public string displayName;
        public double end => start + duration;
    }

    /// <summary>A timeline row: clips mixed by the track's mixer, bound to one object.</summary>
    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> _clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => _clips;

        /// <summary>Adds a 5 s clip with a new T asset after the last clip.</summary>
        public TimelineClip CreateClip<T>() where T : PlayableAsset
        {
            var allowed = GetType().GetCustomAttributes(typeof(TrackClipTypeAttribute), true).Cast<TrackClipTypeAttribute>();
            if (allowed.Any() && !allowed.Any(a => a.inspectedType.IsAssignableFrom(typeof(T))))
                throw new System.InvalidOperationException(GetType().Name + " does not accept " + typeof(T).Name + " clips");
            var clip = new TimelineClip
            {
                start = duration,
                duration = 5.0,
                asset = ScriptableObject.CreateInstance<T>(),
                displayName = typeof(T).Name,
            };
            _clips.Add(clip);
            return clip;
        }

        /// <summary>End of the last clip.</summary>
        public override double duration => _clips.Count == 0 ? 0 : _clips.Max(c => c.end);

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
            => Playable.Create(graph, inputCount);

        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver) { }

        /// <summary>The mixer, with each clip's playable on the input of the same index.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            Playable mixer = CreateTrackMixer(graph, owner, _clips.Count);
            for (int i = 0; i < _clips.Count; i++)
                mixer.ConnectInput(i, _clips[i].asset.CreatePlayable(graph, owner), 0, 0f);
            return mixer;
        }
    }

    /// <summary>Tracks played together; lasts until the end of its last clip.</summary>
    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> _tracks = new List<TrackAsset>();

        public T CreateTrack<T>(string name = null) where T : TrackAsset
        {
            T track = ScriptableObject.CreateInstance<T>();
            if (name != null)
                track.name = name;
            _tracks.Add(track);
            return track;
        }

        public IEnumerable<TrackAsset> GetOutputTracks() => _tracks;

        public override double duration => _tracks.Count == 0 ? 0 : _tracks.Max(t => t.duration);

        /// <summary>A root whose input i is the mixer of track i, at full weight.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            Playable root = Playable.Create(graph, _tracks.Count);
            for (int i = 0; i < _tracks.Count; i++)
                root.ConnectInput(i, _tracks[i].CreatePlayable(graph, owner), 0, 1f);
            return root;
        }
    }
}
