/*
 * Copies the character's position onto this object every physics step.
 */
using UnityEngine;

public class GuyTracker : MonoBehaviour
{
    public ReferenceKeeper refKeeper;

    private void FixedUpdate()
    {
        transform.position = refKeeper.guy.transform.position;
    }
}
