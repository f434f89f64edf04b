/*
 * Sets auto play on every listed AnimalController at once; with _oneShot the component destroys
 * itself after its first call.
 */
using UnityEngine;

public class AnimalsToggle : MonoBehaviour
{
    [SerializeField] private AnimalController[] _animals;
    [SerializeField] private bool _oneShot;

    public void ToggleAnimals(bool activate)
    {
        for (int i = 0; i < _animals.Length; i++)
            _animals[i].PlayAuto = activate;

        if (_oneShot)
            Destroy(this);
    }
}
