/*
 * Each time this object is enabled, it calls ToggleCutsceneBars with false, sets the current focus
 * to the dog sign object, and enables both dialogue trigger colliders.
 */
using UnityEngine;

public class VillageIntroCutscene : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private BoxCollider _dialogTriggerWarning;
    [SerializeField] private BoxCollider _dialogTriggerWelcome;
    [SerializeField] private GameObject _dogSignFocus;

    private void OnEnable()
    {
        _refKeeper.ToggleCutsceneBars(false);
        _refKeeper.currentFocus = _dogSignFocus;
        _dialogTriggerWarning.enabled = true;
        _dialogTriggerWelcome.enabled = true;
    }
}
