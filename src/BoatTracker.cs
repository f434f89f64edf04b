/*
 * Follows the boat's x and z each physics step while keeping the height this object had at Start.
 */
using UnityEngine;

public class BoatTracker : MonoBehaviour
{
    public ReferenceKeeper refKeeper;

    float yPos;

    void Start()
    {
        yPos = transform.position.y;
    }

    private void FixedUpdate()
    {
        transform.position = new Vector3(refKeeper.boat.transform.position.x, yPos, refKeeper.boat.transform.position.z);
    }
}
