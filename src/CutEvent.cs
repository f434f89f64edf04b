/*
 * Runs a UnityEvent when its object is sliced, either at once or after timeBeforeEvent seconds. It
 * then blocks repeats until EndEvent re-arms it, which never happens when oneShot is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class CutEvent : MonoBehaviour
{
    [HideInInspector]
    public bool desactivate;

    public float timeBeforeEvent;
    public UnityEngine.Events.UnityEvent OnCut;
    public bool oneShot = true;
    public bool isEnabled = true;

    public void HandleEvent()
    {
        if(!isEnabled){return;}
        if (desactivate) { return; }

        if (OnCut != null && timeBeforeEvent == 0f)
        {
            OnCut.Invoke();
        }
        else if (OnCut != null && timeBeforeEvent > 0f)
        {
            StartCoroutine(CutTimer());
        }

        // Set even when nothing fires, such as with a negative delay, so further calls within the
        // same slice are ignored.
        desactivate = true;
    }

    public void EndEvent()
    {
        if (oneShot == false)
        {
            desactivate = false;
        }
    }

    IEnumerator CutTimer()
    {
        yield return new WaitForSeconds(timeBeforeEvent);
        OnCut.Invoke();
    }
}
