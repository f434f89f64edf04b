/*
 * Hides its spawn marker at Start. Each SpawnHazard call instantiates the prefab as a child at the
 * marker's pose, aims its Trigger at the boat trigger object, and sets the speed when the prefab
 * has a Wave.
 */
using UnityEngine;

public class SeaHazard : MonoBehaviour
{
    [SerializeField]
    private GameObject _prefab;
    [SerializeField]
    private Transform _spawnTransform;
    [SerializeField]
    private GameObject _boatTrigger;
    [SerializeField]
    private float _waveSpeed = 3;

    private void Start()
    {
        _spawnTransform.gameObject.SetActive(false);
    }

    public void SpawnHazard()
    {
        GameObject wave = Instantiate(_prefab, _spawnTransform.position, _spawnTransform.rotation, transform);
        // The prefab needs a Trigger on itself or a child; GetComponentInChildren searches the
        // root too.
        wave.GetComponentInChildren<Trigger>().target = _boatTrigger;

        Wave waveScript = wave.GetComponent<Wave>();

        if (waveScript)
        {
            waveScript.Speed = _waveSpeed;
        }
    }
}
