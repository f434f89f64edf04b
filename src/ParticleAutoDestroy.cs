/*
 * Destroys its GameObject lifetime seconds, 3 by default, after each OnEnable.
 */
using System.Collections;
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour
{
    [SerializeField] private float lifetime = 3f;

    private void OnEnable()
    {
        StartCoroutine(AutoDestroy());
    }

    private IEnumerator AutoDestroy()
    {
        yield return new WaitForSeconds(lifetime);
        Destroy(gameObject);
    }
}
