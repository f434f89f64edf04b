/*
 * Runs once when enabled. It shows the dog, switches to cam, clears the focus, returns the guy to
 * NORMAL behaviour, then destroys _doggoGentil and this object.
 */
using Cinemachine;
using UnityEngine;

public class EndDogPuzzle : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper refKeeper;
    [SerializeField]
    private CinemachineVirtualCamera cam;
    [SerializeField]
    private GameObject _doggoGentil;

    private void OnEnable()
    {
        refKeeper.ShowTheDoggo();
        refKeeper.SwitchCamera(cam);
        refKeeper.currentFocus = null;
        refKeeper.guy.ChangeBehavior(Character.BehaviorType.NORMAL);

        // Destroy takes effect after the current frame, so the calls above run first.
        Destroy(_doggoGentil);
        Destroy(gameObject);
    }
}
