/*
 * Each fixed step, copies the main camera's field of view and projection matrix onto this object's
 * camera, so both views match.
 */
using UnityEngine;

public class CameraSoutenance : MonoBehaviour
{
    Camera cam;
    Camera mainCamera;
    void Awake()
    {
        cam = GetComponent<Camera>();
        mainCamera = Camera.main;
    }

    private void FixedUpdate()
    {
        cam.fieldOfView = mainCamera.fieldOfView;
        cam.projectionMatrix = mainCamera.projectionMatrix;
    }
}
