using UnityEngine;

/// <summary>
/// The swim ring the hero wears once he has it. It is drawn on its own paper sheet, a child of the
/// hero: it shows the same frame as the hero's walk or idle animation and stays on the camera side
/// of his sheet whichever way he faces.
/// </summary>
[RequireComponent(typeof(Paper))]
public class SwingRing : MonoBehaviour
{
    /// <summary>
    /// The hero's sheet, whose frames the ring follows.
    /// </summary>
    public Paper characterAnim;
    public bool lookForward = true;
    public bool isWalking;

    /// <summary>
    /// Frame rate of the ring's own states, to show a frame by its index.
    /// </summary>
    public float frameRate = 12f;

    private const string WalkState = "Walk";
    private const string IdleState = "Idle";

    private Paper _paper;
    private Vector3 _basePosition;

    /// <summary>
    /// Called once the ring is put on the hero: its place on him is the one it was given.
    /// </summary>
    public void Initialize()
    {
        _paper = GetComponent<Paper>();
        _basePosition = transform.localPosition;
        isWalking = false;
        enabled = true;
    }

    private void LateUpdate()
    {
        if (!characterAnim || !_paper)
        {
            return;
        }

        // Same frame index as the hero; the half frame keeps it clear of the frame's edges.
        string state = isWalking ? WalkState : IdleState;
        if (_paper.GetId(state) >= 0)
        {
            _paper.SetAnimationTimeline(state, (characterAnim.GetFrame() + 0.5f) / frameRate);
        }

        // The hero turns half round when he changes facing, so the ring moves to the other side of
        // his sheet to stay in front of it.
        Vector3 p = _basePosition;
        p.z = Mathf.Abs(p.z) * (lookForward ? 1f : -1f);
        transform.localPosition = p;
    }
}
