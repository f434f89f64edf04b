/*
 * Builds the demo's two real scenes from code and registers do-nothing builders for the level
 * names. Every object is made by Inactive, gets its components and fields while switched off, and
 * is activated only at the end, so each component's Awake and OnEnable run with its references
 * already set. BuildGlobal wires the camera's scripts to UI elements on a shared canvas, BuildMenu
 * lays out the title sheet and language flags, and Stroke drives the mouse a frame at a time
 * through Host.Frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the engine does at launch: the GLOBAL_Demo scene's objects and the Menu scene, made as the
/// editor's scenes hold them (objects inactive, components added, fields set, then activated), with
/// blank placeholder art. The level scenes are editor data that this repository doesn't hold; they
/// load empty.
/// </summary>
public static class Demo
{
    public static readonly string[] LevelScenes =
    {
        "Intro", "Forest_Bridge", "Forest_River", "Forest_Grove", "Hills_Dog", "Hills_Windmill",
        "Hills_FisherMan", "Village_Entrance", "Village_Square", "Village_Captain", "Village_Shops",
        "Village_Harbour", "Village_Sea", "Sea_Storm", "Island_Credits", "_Soutenance", "Boat", "Trailer"
    };

    /// <summary>Registers the scenes; the keeper is the one asset every scene points at.</summary>
    public static void Register(ReferenceKeeper keeper)
    {
        // Each builder closes over keeper, so every scene built later points at this same
        // ReferenceKeeper.
        SceneManager.Register("GLOBAL_Demo", () => BuildGlobal(keeper));
        SceneManager.Register("Menu", () => BuildMenu(keeper));
        foreach (string level in LevelScenes)
        {
            SceneManager.Register(level, () => { });
        }
    }

    /// <summary>
    /// Switching the object off first means components added later get no Awake or OnEnable until
    /// the caller activates it. Position is written after parenting, so it is a world position:
    /// under an unrotated, unscaled parent at (4,-2,0), a position of (1,0,0) becomes local
    /// (-3,2,0).
    /// </summary>
    public static GameObject Inactive(string name, Vector3 position = default, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Left inactive under the canvas, the element wakes only once both it and the canvas are
    /// switched on.
    /// </summary>
    static T UI<T>(string name, Transform canvas) where T : Component
    {
        return Inactive(name, default, canvas).AddComponent<T>();
    }

    /// <summary>A paper sheet with a blank one-frame Idle state, a collider, and a Cutable.</summary>
    public static GameObject Sheet(string name, Vector3 position, float size, Transform parent = null)
    {
        // The sheet is returned inactive, so the caller can set further fields before calling
        // SetActive(true).
        GameObject go = Inactive(name, position, parent);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        Paper paper = go.AddComponent<Paper>();
        paper.size = size;
        paper.states.Add(Blank("Idle", 1));
        go.AddComponent<MeshCollider>();
        go.AddComponent<Cutable>();
        return go;
    }

    /// <summary>A flip-book state of blank frames.</summary>
    public static PaperState Blank(string name, int frames, bool loop = true)
    {
        // Each frame gets its own 64x64 texture; zero frames gives an empty state, and a negative
        // count throws when the array is made.
        PaperState state = new PaperState { name = name, frames = new Sprite[frames], loop = loop };
        for (int i = 0; i < frames; i++)
        {
            state.frames[i] = new Sprite { texture = new Texture2D(64, 64) };
        }
        return state;
    }

    public static void BuildGlobal(ReferenceKeeper keeper)
    {
        GameObject canvas = Inactive("Canvas");
        CameraCut cut;
        CameraSettings settings;
        GameObject camera = Inactive("Main Camera", new Vector3(0f, 1f, -10f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        cut = camera.AddComponent<CameraCut>();
        cut.refKeeper = keeper;
        cut.cutImg = UI<Image>("Cut", canvas.transform);
        cut.mouse = UI<Image>("Mouse", canvas.transform);
        settings = camera.AddComponent<CameraSettings>();
        settings.refKeeper = keeper;
        settings.defaultProfile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        settings.blackBars = UI<Animator>("Bars", canvas.transform);
        settings.tuto = UI<Animator>("Tuto", canvas.transform);
        settings.tutoText = UI<Text>("Tuto Text", canvas.transform);
        settings.cutToPlay = UI<Text>("Cut To Play", canvas.transform).gameObject;
        settings.cutToChange = UI<Text>("Cut To Change", canvas.transform).gameObject;
        settings.buildVersion = UI<Text>("Version", canvas.transform).gameObject;
        // These children stay asleep even after this loop, since the canvas is still off; they
        // wake when the canvas is switched on below.
        foreach (Transform child in canvas.transform)
        {
            child.gameObject.SetActive(true);
        }

        GameObject boot = Inactive("Scene");
        Scene scene = boot.AddComponent<Scene>();
        scene.refKeeper = keeper;
        scene.startLang = Language.EN;
        // Both are root objects that nothing here activates.
        scene.fixPaperGuy = Inactive("Fix Paper Guy").transform;
        scene.fixDoggo = Inactive("Fix Doggo").transform;

        // In this order the UI elements wake first, then the camera's components, whose fields
        // already hold those elements, then Scene.
        canvas.SetActive(true);
        camera.SetActive(true);
        boot.SetActive(true);
    }

    public static void BuildMenu(ReferenceKeeper keeper)
    {
        GameObject title = Sheet("Title Menu", new Vector3(0f, 0f, 0f), 2f);
        title.AddComponent<TitleMenu>().refKeeper = keeper;

        GameObject flags = Inactive("Lang Selector", new Vector3(4f, -2f, 0f));
        LangSelector selector = flags.AddComponent<LangSelector>();
        selector.refKeeper = keeper;
        selector.EN = Sheet("EN", default, 0.5f, flags.transform);
        selector.FR = Sheet("FR", default, 0.5f, flags.transform);
        selector.EN.SetActive(true);
        selector.FR.SetActive(true);

        title.SetActive(true);
        flags.SetActive(true);
    }

    /// <summary>A mouse stroke from one screen point to another, over a few frames, then released.</summary>
    public static void Stroke(Vector2 from, Vector2 to, int frames = 6)
    {
        // The button goes down at from for one frame, then the pointer moves in frames steps: with
        // 6 it reaches 1/6, 2/6 and so on up to exactly to, and the release takes one more frame,
        // 8 frames in all. With 0 or fewer the loop is skipped, giving a click at from.
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        Host.Frame();
        for (int i = 1; i <= frames; i++)
        {
            Input.mousePosition = Vector2.Lerp(from, to, (float)i / frames);
            Host.Frame();
        }
        Input.SetMouseButton(0, false);
        Host.Frame();
    }
}
