// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders that a host registers
// by name (there are no scene files); loading runs the builder, and the objects it makes belong to that scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static readonly List<(string name, bool load, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, bool, LoadSceneMode, AsyncOperation)>();
        internal static string sceneBeingBuilt;
        internal static string activeScene = "";

        /// <summary>Registers what loading the scene <paramref name="name"/> builds.</summary>
        public static void Register(string name, Action builder) => builders[name] = builder;

        /// <summary>The names of the loaded scenes, in load order.</summary>
        public static IReadOnlyList<string> loadedScenes => loaded;

        /// <summary>Loads at the end of the current frame, or at the start of the next one, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
            => pending.Add((sceneName, true, mode, new AsyncOperation()));

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, false, LoadSceneMode.Additive, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, load, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (!load)
                {
                    foreach (var go in GameObject.all.ToArray())
                        if (go.transform.parent == null && go.scene == name) go.DestroyNow();
                    loaded.Remove(name);
                }
                else if (!builders.TryGetValue(name, out var build))
                {
                    Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                }
                else
                {
                    if (mode == LoadSceneMode.Single)
                    {
                        foreach (var go in GameObject.all.ToArray()) go.DestroyNow();
                        loaded.Clear();
                        activeScene = name;
                    }
                    if (activeScene == "") activeScene = name;
                    loaded.Add(name);
                    sceneBeingBuilt = name;
                    try { build(); }
                    catch (Exception e) { Host.Report(e, name, "scene builder"); }
                    finally { sceneBeingBuilt = null; }
                }
                op.isDone = true;
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            loaded.Clear();
            activeScene = "";
        }
    }
}
