/*
 * Sets auto movement on or off, as _activate says, for every listed NPCWaypoints, either from a
 * trigger or by a direct call; with _oneShot the whole GameObject is destroyed afterward.
 */
using UnityEngine;

public class NPCActivation : MonoBehaviour
{
    [SerializeField] private NPCWaypoints[] _npcToActivate;
    [SerializeField] private bool _activate;
    [SerializeField] private bool _oneShot;

    private void OnTriggerEnter(Collider other)
    {
        // Any collider entering triggers this, and each entry logs a warning.
        Debug.LogWarning("Old trigger");
        ActivateNPC();
    }

    public void ActivateNPC()
    {
        for (int i = 0; i < _npcToActivate.Length; i++)
            _npcToActivate[i].IsAuto = _activate;

        if (_oneShot)
            Destroy(gameObject);
    }
}
