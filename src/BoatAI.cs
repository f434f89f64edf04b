/*
 * Holds a serialized ReferenceKeeper and an empty Awake, so it does nothing at runtime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BoatAI: MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper refKeeper;

    private void Awake()
    {
    }
}
