using UnityEngine;

/// <summary>
/// A wind zone: cut pieces inside its trigger are pushed along direction (world space) every
/// physics step.
/// </summary>
public class Wind : MonoBehaviour
{
    public Vector3 direction;
}
