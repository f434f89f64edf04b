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
        // Blocks repeats within one cut; EndEvent then removes the component entirely.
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
        Destroy(this);
    }

    IEnumerator CutTimer()
    {
        yield return new WaitForSeconds(timeBeforeEvent);
        OnCut.Invoke();
    }
}
