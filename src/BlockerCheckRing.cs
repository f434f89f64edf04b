/*
 * Each physics step that any collider stays in this trigger, GuyHasRing on the shared
 * ReferenceKeeper picks the captain. When it is set, the passing captain becomes current and the
 * access blocker is hidden. When it is not set, the blocker returns and the blocking captain
 * becomes current.
 */
using UnityEngine;

public class BlockerCheckRing : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;
    [SerializeField]
    private GameObject accesBlocker;

    [SerializeField]
    private GameObject _captainBlocking;
    [SerializeField]
    private GameObject _captainPassing;

    [SerializeField]
    private GameObject _captainOnDeck;

    private void OnTriggerStay(Collider other)
    {
        if (_refKeeper.GuyHasRing)
        {
            _captainPassing.SetActive(true);
            _captainPassing.GetComponent<CaptainAI>().SetCurrentCaptain();
            accesBlocker.SetActive(false);
        }
        else
        {
            accesBlocker.SetActive(true);
            _captainPassing.SetActive(false);
            _captainBlocking.GetComponent<CaptainAI>().SetCurrentCaptain();
            // The blocking captain is activated here only while the on-deck captain is inactive in
            // the hierarchy.
            if (!_captainOnDeck.activeInHierarchy)
            {
                _captainBlocking.SetActive(true);
            }
        }
    }
}
