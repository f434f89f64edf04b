using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named flip-book animation of a Paper: its sprite frames, shown at fps, looping or not.
/// </summary>
[System.Serializable]
public class PaperState
{
    public string name;
    public Sprite[] frames;
    public float fps = 12f;
    public bool loop = true;

    /// <summary>Number of frames; a state without frames counts as one blank frame.</summary>
    public int Count { get { return frames != null && frames.Length > 0 ? frames.Length : 1; } }
}

/// <summary>
/// The paper sheet a character or prop is drawn on. Builds a flat mesh, size long along y (x when
/// horizontal) from 0, cut in rows so BendPaper can bend it, and plays flip-book states: the
/// current frame's texture is put on the renderer's material.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Paper : MonoBehaviour
{
    /// <summary>Length of the sheet: its height, or its width when horizontal.</summary>
    public float size = 1f;
    public bool horizontal;
    /// <summary>Rows of quads along the sheet's length; each row bends on its own.</summary>
    public int rows = 16;
    /// <summary>The animation states; the first plays at start and its first frame sets the aspect.</summary>
    public List<PaperState> states = new List<PaperState>();

    private int state;
    private int frame;
    private int nextState = -1;
    private float timer;
    private Sprite shown;

    void Awake()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (!filter || !filter.sharedMesh)
            Generate();
        Show();
    }

    void Update()
    {
        timer += Time.deltaTime;
        while (state < states.Count && states[state].fps > 0f && timer >= 1f / states[state].fps)
        {
            timer -= 1f / states[state].fps;
            Step();
        }
        Show();
    }

    /// <summary>
    /// Next frame. At the end of the state (a loop's cycle, or past a non-loop's last frame) a
    /// queued state starts; otherwise a loop starts over and a non-loop holds its last frame.
    /// </summary>
    private void Step()
    {
        if (frame + 1 < states[state].Count)
            frame++;
        else if (nextState >= 0)
        {
            state = nextState;
            nextState = -1;
            frame = 0;
        }
        else if (states[state].loop)
            frame = 0;
    }

    private void Show()
    {
        if (state >= states.Count)
            return;
        Sprite[] frames = states[state].frames;
        if (frames == null || frame >= frames.Length || !frames[frame] || frames[frame] == shown)
            return;
        Renderer r = GetComponent<Renderer>();
        if (!r)
            return;
        shown = frames[frame];
        r.material.mainTexture = shown.texture;
    }

    /// <summary>
    /// Builds the flat sheet: two vertices per row, rows from 0 to size along the length, centred
    /// across it; facing -z. Width over height comes from the first frame's texture, else square.
    /// </summary>
    public void Generate()
    {
        float aspect = 1f;
        if (states.Count > 0 && states[0].frames != null && states[0].frames.Length > 0 && states[0].frames[0])
        {
            Texture tex = states[0].frames[0].texture;
            if (tex && tex.width > 0 && tex.height > 0)
                aspect = (float)tex.width / tex.height;
        }
        float across = horizontal ? size / aspect : size * aspect;
        int n = Mathf.Max(1, rows);

        Vector3[] v = new Vector3[(n + 1) * 2];
        Vector3[] normals = new Vector3[v.Length];
        Vector2[] uv = new Vector2[v.Length];
        int[] tris = new int[n * 6];
        for (int i = 0; i <= n; i++)
        {
            float k = (float)i / n;
            for (int j = 0; j < 2; j++)
            {
                float c = across * (j - 0.5f);
                v[i * 2 + j] = horizontal ? new Vector3(size * k, c, 0f) : new Vector3(c, size * k, 0f);
                uv[i * 2 + j] = horizontal ? new Vector2(k, j) : new Vector2(j, k);
                normals[i * 2 + j] = Vector3.back;
            }
        }
        for (int i = 0; i < n; i++)
        {
            // Clockwise seen from -z; the two layouts turn opposite ways around a quad.
            int b = i * 2;
            int[] quad = horizontal ? new[] { b, b + 1, b + 3, b, b + 3, b + 2 } : new[] { b, b + 2, b + 3, b, b + 3, b + 1 };
            quad.CopyTo(tris, i * 6);
        }

        Mesh m = new Mesh();
        m.name = "Paper";
        m.vertices = v;
        m.normals = normals;
        m.uv = uv;
        m.triangles = tris;
        m.RecalculateBounds();

        MeshFilter filter = GetComponent<MeshFilter>();
        if (!filter)
            filter = gameObject.AddComponent<MeshFilter>();
        filter.sharedMesh = m;
        MeshCollider col = GetComponent<MeshCollider>();
        if (col)
            col.sharedMesh = m;
    }

    /// <summary>Index of the state called name, or -1.</summary>
    public int GetId(string name)
    {
        for (int i = 0; i < states.Count; i++)
            if (states[i] != null && states[i].name == name)
                return i;
        return -1;
    }

    private int Find(string name)
    {
        int id = GetId(name);
        if (id < 0)
            Debug.LogWarning("Paper " + gameObject.name + ": no animation state '" + name + "'");
        return id;
    }

    public int GetStateId()
    {
        return state;
    }

    public int GetFrame()
    {
        return frame;
    }

    public bool HasNextState()
    {
        return nextState >= 0;
    }

    /// <summary>Plays name from its first frame, dropping any queued state, unless it is already playing.</summary>
    public void SetAnimation(string name)
    {
        int id = Find(name);
        if (id < 0 || id == state)
            return;
        nextState = -1;
        Play(id);
    }

    /// <summary>Queues name to start when the current state ends.</summary>
    public void SetAnimationAfter(string name)
    {
        int id = Find(name);
        if (id >= 0)
            nextState = id;
    }

    /// <summary>Plays name once, then goes back to the state before (or to the one queued).</summary>
    public void SetAnimationOneShot(string name)
    {
        int id = Find(name);
        if (id < 0)
            return;
        int back = nextState >= 0 ? nextState : state;
        Play(id);
        nextState = back;
    }

    /// <summary>
    /// Shows name at a timeline clip's local time: frame floor(time * fps), wrapped for a loop,
    /// held on the last frame otherwise.
    /// </summary>
    public void SetAnimationTimeline(string name, float time)
    {
        int id = Find(name);
        if (id < 0)
            return;
        PaperState s = states[id];
        time = Mathf.Max(0f, time);
        int f = s.fps > 0f ? Mathf.FloorToInt(time * s.fps) : 0;
        state = id;
        nextState = -1;
        frame = s.loop ? f % s.Count : Mathf.Min(f, s.Count - 1);
        // The rest of the frame's time is kept, so Update goes on in step with the clip.
        timer = s.fps > 0f ? time - f / s.fps : 0f;
        Show();
    }

    /// <summary>Back to the first frame of the current state.</summary>
    public void ResetAnimation()
    {
        Play(state);
    }

    private void Play(int id)
    {
        state = id;
        frame = 0;
        timer = 0f;
        Show();
    }
}
