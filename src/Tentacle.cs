/*
 * Animates a kraken tentacle as a sprite flipbook on its mesh material, stepping frames in
 * FixedUpdate through the current behavior delegate. Appear plays forward to the last frame, Idle
 * then ping-pongs between frame 8 and the last, and Disappear plays back to frame 0 and hides the
 * tentacle. Its box colliders shift their centers by a per-frame offset, so the hit area rises and
 * falls with the sprite.
 */
using UnityEngine;
using static Cutable;

public class Tentacle : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;

    float timeFrame;

    public Sprite[] frames;

    int currentFrame = 0;
    private System.Action behav;

    public float IdleFramerate = 4;
    public float AppearFramerate = 8;
    float framerate;

    bool back = true;

    /// <summary>
    /// Height added per frame, capped at the last entry from frame 8 on; for example, frame 3 adds
    /// 4.5 to a box's base height.
    /// </summary>
    float[] offset = new float[] { 0, 2, 3.5f, 4.5f, 5.5f, 7.5f, 9, 12, 11 };
    BoxCollider[] boxes;
    float[] boxesStart;

    void Start()
    {
        framerate = AppearFramerate;
        timeFrame = 1 / framerate;
        behav = new(Nothing);
        GetComponent<MeshRenderer>().enabled = false;

        boxes = GetComponents<BoxCollider>();
        boxesStart = new float[boxes.Length];

        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].enabled = false;
            // The base is the authored center minus the last offset (11), so from frame 8 on the
            // boxes sit at their authored centers.
            boxesStart[i] = boxes[i].center.y - offset[^1];
        }
    }

    void Nothing()
    {

    }

    void Appear()
    {
        currentFrame++;
        // Reaching the last frame switches to Idle with back set, so Idle first counts down toward
        // frame 8. This needs at least ten frames, or the countdown never meets 8.
        if (currentFrame == frames.Length - 1)
        {
            back = true;
            framerate = IdleFramerate;
            behav = new(Idle);
        }
    }

    /// <summary>
    /// With 12 frames this cycles 11, 10, 9, 8, 9, 10, 11.
    /// </summary>
    void Idle()
    {
        if (back)
        {
            currentFrame--;
            if (currentFrame == 8)
            {
                back = false;
            }
        }
        else
        {
            currentFrame++;
            if (currentFrame == frames.Length - 1)
            {
                back = true;
            }
        }
    }

    void Disappear()
    {
        // At frame 0 it stays there and hides itself on each tick; only ShowTentacle re-enables
        // the mesh and colliders.
        if (currentFrame > 0)
        {
            currentFrame--;
        }
        else
        {
            GetComponent<MeshRenderer>().enabled = false;
            ToggleBoxColliders(false);
        }
    }

    public void ShowTentacle()
    {
        _refKeeper.PostEvent
            ("Play_Kraken_Tentacle", gameObject);
        framerate = AppearFramerate;
        // Appear continues from the current frame, which is 0 after a full Disappear.
        timeFrame = 1 / framerate;
        behav = new(Appear);
        GetComponent<MeshRenderer>().enabled = true;
        ToggleBoxColliders(true);
    }

    public void CutTentacle()
    {
        _refKeeper.PostEvent("Play_Kraken_Tentacle", gameObject);
        framerate = AppearFramerate;
        // Zero makes the next physics step advance a frame immediately.
        timeFrame = 0;
        behav = new(Disappear);
    }

    void ToggleBoxColliders(bool enabled)
    {
        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].enabled = enabled;
        }
    }

    private void FixedUpdate()
    {
        timeFrame -= Time.fixedDeltaTime;
        if (timeFrame <= 0)
        {
            // Adds the period instead of resetting it, so leftover time carries over. At most one
            // frame advances per step; at 8 fps each frame lasts 0.125 s.
            timeFrame += 1 / framerate;
            behav.Invoke();
        }
        GetComponent<MeshRenderer>().material.mainTexture = frames[currentFrame].texture;

        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].center = new(boxes[i].center.x, boxesStart[i] + offset[Mathf.Min(currentFrame, offset.Length - 1)], boxes[i].center.z);
        }
    }
}
