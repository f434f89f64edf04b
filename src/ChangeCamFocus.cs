/*
 * Sets the shared current focus to focusPoint, or to null when none is assigned.
 */
using UnityEngine;

public class ChangeCamFocus : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public GameObject focusPoint;

    public void ChangeFocusPoint()
    {
        if (focusPoint)
        {
            refKeeper.currentFocus = focusPoint;
        }
        else
        {
            refKeeper.currentFocus = null;
        }
    }
}
