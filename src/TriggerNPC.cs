/*
 * isInTrigger chooses the role: when true, any collider entering calls the NPC's OnEnter, and when
 * false, any collider leaving calls OnExit.
 */
using UnityEngine;

public class TriggerNPC : MonoBehaviour
{
    public NPC npc;
    public bool isInTrigger = true;

    private void OnTriggerEnter(Collider other)
    {
        if (isInTrigger)
        {
            npc.OnEnter();
        }        
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isInTrigger)
        {
            npc.OnExit();
        }
    }
}
