using UnityEngine;

/// <summary>
/// One stop of an animal's route (the children of the route's parent, in order).
/// </summary>
public class NPCWaypoint : MonoBehaviour
{
    /// <summary>
    /// Seconds the animal idles here before moving on.
    /// </summary>
    public float delay;

    /// <summary>
    /// Arriving here stops the automatic walk until the animal is moved again.
    /// </summary>
    public bool blockObject;

    /// <summary>
    /// Arriving here hides the animal.
    /// </summary>
    public bool destroyObject;
}
