/*
 * Switches the active Cinemachine camera through the ReferenceKeeper when any collider enters this
 * trigger, on exit as well when alsoExit is set, or when SetPriority is called. When changeFocus
 * is set, it also calls ChangeCamFocus on this object. With oneShot, either trigger destroys the
 * object after switching; SetPriority never does.
 */
using Cinemachine;
using UnityEngine;

public class CameraSwitcher : MonoBehaviour
{
    public CinemachineVirtualCamera cam;
    public ReferenceKeeper refKeeper;
    public bool changeFocus;
    public bool oneShot, alsoExit;

    void OnTriggerEnter(Collider other)
    {
        refKeeper.SwitchCamera(cam);
        if (changeFocus)
        {
            GetComponent<ChangeCamFocus>().ChangeFocusPoint();
        }
        if (oneShot)
        {
            Destroy(gameObject);
        }
    }

    public void SetPriority()
    {
        refKeeper.SwitchCamera(cam);
        if (changeFocus)
        {
            GetComponent<ChangeCamFocus>().ChangeFocusPoint();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!alsoExit)
        {
            return;
        }
        refKeeper.SwitchCamera(cam);
        if (changeFocus)
        {
            GetComponent<ChangeCamFocus>().ChangeFocusPoint();
        }
        if (oneShot)
        {
            Destroy(gameObject);
        }
    }
}
