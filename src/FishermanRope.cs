/*
 * Each physics step, places a rope at one of three fixed offsets and rotations from its starting
 * position, chosen by the frame of the fisherman's Paper animation.
 */
using UnityEngine;

public class FishermanRope : MonoBehaviour
{
    public Paper fisherman;
    private Vector3 basePos;

    private void Start()
    {
        basePos = transform.position;
    }

    private void FixedUpdate()
    {
        // Frames 0 and 1 share a pose, 2 and 4 share one, and 3 has its own. Any other frame
        // leaves the rope as it was.
        switch (fisherman.GetFrame())
        {
            case 0:
            case 1:
                transform.position = new Vector3(basePos.x + 0.001f, basePos.y - 0.017f, basePos.z + 0.001f);
                transform.rotation = Quaternion.Euler(new Vector3(0f, -18.84f, 302.5f));
                break;
            case 4:
            case 2:
                transform.position = new Vector3(basePos.x - 0.066f, basePos.y + 0.097f, basePos.z - 0.023f);
                transform.rotation = Quaternion.Euler(new Vector3(0f, -18.84f, 302.5f));
                break;
            case 3:
                transform.position = new Vector3(basePos.x + 0.182f, basePos.y + 0.137f, basePos.z + 0.064f);
                transform.rotation = Quaternion.Euler(new Vector3(0f, -18.84f, 300.1f));
                break;
        }
    }
}
