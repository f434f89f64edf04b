// Stand-in for the Unity engine (UnityEngine): the frame loop a host drives (fixed steps, physics,
// Update, coroutines, LateUpdate, end of frame, destroys), coroutines, time, input, screen and log.
// Written from the game's calls; Host is the handle an embedding program or a test uses instead of the editor.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    /// <summary>Runs the engine's frame loop for a program that embeds the game, or a test.</summary>
    public static class Host
    {
        enum Phase { Fixed, Update, EndOfFrame }

        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<Action> nextFrame = new List<Action>();
        static float fixedAccumulator;
        static Phase phase = Phase.Update;

        /// <summary>Exceptions thrown by the game's code; the loop logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs <paramref name="action"/> at the start of the next frame's Update phase.</summary>
        public static void NextFrame(Action action) => nextFrame.Add(action);

        public static void Frames(int count, float dt = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        /// <summary>Runs one frame of length <paramref name="dt"/> seconds.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            SceneManager.ProcessPending();
            Time.frameCount++;
            Time.time += dt;
            fixedAccumulator += dt;
            // Fixed steps repeat until the accumulator is used up, with no upper limit. Unity caps
            // the time one frame can add with Time.maximumDeltaTime. So a single long dt here can
            // run many more FixedUpdate and Physics.Simulate calls than Unity would.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                phase = Phase.Fixed;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                RunCoroutines();
            }
            Time.deltaTime = dt;
            phase = Phase.Update;
            var actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (var a in actions) Guard(a, "NextFrame");
            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            phase = Phase.EndOfFrame;
            RunCoroutines();
            phase = Phase.Update;
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.time)
                {
                    destroys.Remove(d);
                    if (d.obj) d.obj.DestroyNow();
                }
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        /// <summary>Destroys every object and clears time, input, scenes, sound-free state: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) go.DestroyNow();
            foreach (var so in ScriptableObject.live.ToArray()) so.DestroyNow();
            routines.Clear();
            destroys.Clear();
            invokes.Clear();
            nextFrame.Clear();
            Exceptions.Clear();
            fixedAccumulator = 0;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.fixedDeltaTime = 0.02f;
            Input.Reset();
            SceneManager.Reset();
        }

        internal static void Report(Exception e, object target, string where)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine($"{e.GetType().Name} in {target}.{where}: {e.Message}\n{e.StackTrace}");
        }

        static void Guard(Action a, string where)
        {
            try { a(); }
            catch (Exception e) { Report(e, "Host", where); }
        }

        static IEnumerable<Behaviour> Running()
        {
            foreach (var go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed && go.activeInHierarchy) yield return b;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in Running())
                    if (!b.started)
                    {
                        b.started = any = true;
                        Messages.Call(b, "Start");
                    }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in Running())
                if (b.started && Messages.Find(b.GetType(), message) != null) Messages.Call(b, message);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
                if (i.at <= Time.time)
                {
                    invokes.Remove(i);
                    if (i.owner && i.owner.gameObject.activeInHierarchy) Messages.Call(i.owner, i.method);
                }
        }

        internal static void ScheduleDestroy(Object obj, float at) => destroys.Add((obj, at));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in routines.ToArray())
                if (co.owner == owner && co.routine == routine) Stop(co);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) Stop(co);
        }

        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (var co in routines.ToArray())
                if (ReferenceEquals(co.owner, owner)) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            routines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case null: return phase == Phase.Update && Time.frameCount >= co.resumeFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.resumeAt - 1e-5f;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame && Time.frameCount >= co.resumeFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case Coroutine inner: return inner.done;
                default: return phase == Phase.Update && Time.frameCount >= co.resumeFrame;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                Report(e, co.owner, "coroutine");
                more = false;
            }
            if (!more || co.done)
            {
                Stop(co);
                return;
            }
            var y = co.routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
            co.wait = y;
            co.resumeFrame = y is WaitForEndOfFrame && phase != Phase.EndOfFrame ? Time.frameCount : Time.frameCount + 1;
            if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>Input of the current frame; a host sets what is held, and "down" means held now and not last frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouse = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        public static bool GetMouseButton(int button) => mouse[button];

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld) held.Add(key);
            else held.Remove(key);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetMouseButton(int button, bool isHeld) => mouse[button] = isHeld;

        internal static void EndFrame()
        {
            before.Clear();
            before.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            before.Clear();
            axes.Clear();
            Array.Clear(mouse, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Here the screen size can be set, and it stays at 1920 by 1080 until something sets it.
        /// In Unity, Screen.width and Screen.height are read-only and report the real window or
        /// display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }
}
