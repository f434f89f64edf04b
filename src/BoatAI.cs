using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Holds a reference keeper but has no behaviour.
/// </summary>
public class BoatAI: MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper refKeeper;

    private void Awake()
    {
    }
}
