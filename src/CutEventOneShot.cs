using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class CutEventOneShot : MonoBehaviour
{
    bool desactivate;

    public float timeBeforeEvent;
    public UnityEngine.Events.UnityEvent OnCut;

    public void HandleEvent()
    {
        // Blocks repeats; EndEvent, or CutTimer after a delay, then removes the component entirely.
        if (desactivate) { return; }

        // A negative delay never fires.
        if (OnCut != null && timeBeforeEvent == 0f)
        {
            OnCut.Invoke();
        }
        else if(OnCut != null && timeBeforeEvent > 0f)
        {
            StartCoroutine(CutTimer());
        }

        desactivate = true;
    }

    public void EndEvent()
    {
        // Only this component is removed; the object and its collider stay.
        // Removing it would stop a delayed event's timer, so CutTimer removes it once it has fired.
        if (OnCut != null && timeBeforeEvent > 0f) { return; }
        Destroy(this);
    }

    IEnumerator CutTimer()
    {
        yield return new WaitForSeconds(timeBeforeEvent);
        OnCut.Invoke();
        Destroy(this);
    }
}
