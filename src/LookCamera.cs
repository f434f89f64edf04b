using UnityEngine;

/// <summary>
/// Keeps a dialog bubble turned to the main camera.
/// </summary>
public class LookCamera : MonoBehaviour
{
    private void LateUpdate()
    {
        Camera cam = Camera.main;
        if (!cam)
        {
            return;
        }
        // The sheet's face looks back at the camera, upright with it.
        Vector3 away = transform.position - cam.transform.position;
        if (away.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(away, cam.transform.up);
        }
    }
}
