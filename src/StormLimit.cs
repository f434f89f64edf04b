/*
 * Cuts any Wave whose collider enters this trigger, which ends its push and sinks it.
 */
using UnityEngine;

public class StormLimit : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Wave>())
        {
            other.GetComponent<Wave>().OnCut();
        }
    }
}
