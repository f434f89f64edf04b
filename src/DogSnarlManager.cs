/*
 * Posts the snarl sound again every _snarlDelay seconds while IsSnarling is set. _coroutineRunning
 * stops repeated PlaySnarl calls from starting more than one loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogSnarlManager : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper refKeeper;
    public Boolean IsSnarling { get; set; }
    private Boolean _coroutineRunning = false;
    [SerializeField]
    private float _snarlDelay = 3f;

    public void PlaySnarl()
    {
        IsSnarling = true;
        if (!_coroutineRunning)
            StartCoroutine(Snarl());
    }

    IEnumerator Snarl()
    {
        _coroutineRunning = true;
        while (IsSnarling)
        {
            refKeeper.PostEvent("Play_Dog_Snarling", gameObject);
            // StopSnarl only clears the flag, so the loop ends after the current wait. A PlaySnarl
            // call within that wait keeps the same loop going.
            yield return new WaitForSeconds(_snarlDelay);
        }
        _coroutineRunning = false;
    }

    public void StopSnarl()
    {
        // The stop event is posted at once, without waiting for the loop to notice.
        refKeeper.PostEvent("Stop_Dog_Snarling", gameObject);
        IsSnarling = false;
    }
}
