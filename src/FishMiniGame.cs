/*
 * Schedules one push of the fish after a delay, but only if refKeeper.FishHelped is set;
 * StopFishSpawn cancels every pending push this component started.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FishMiniGame : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private Fish _fish;
    [SerializeField] private float _spawnForce = 0.3f;
    [SerializeField, Range(0f, 10f)] private float _minDelay = 3f;
    [SerializeField, Range(0f, 10f)] private float _maxDelay = 8f;

    public void FishSpawn(float delay)
    {
        if (_refKeeper.FishHelped)
        {
            StartCoroutine(SpawnFish(delay));
        }
    }

    public void StopFishSpawn()
    {
        StopAllCoroutines();
    }

    private IEnumerator SpawnFish(float delay)
    {
        // A delay of exactly 0 means a random one between _minDelay and _maxDelay, which is 3 to 8
        // s by default.
        if (delay == 0) 
        {
            delay = Random.Range(_minDelay, _maxDelay);
        }
        yield return new WaitForSeconds(delay); 
        _fish.SetForce(_spawnForce);
    }
}
