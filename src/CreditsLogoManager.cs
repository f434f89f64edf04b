/*
 * On Awake, hides every logo and then shows only the one whose index equals refKeeper.buildVersion
 * cast to int, warning when the list is empty or has no entry there.
 */
using UnityEngine;

public class CreditsLogoManager : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;

    [SerializeField] private GameObject[] _logos;

    void Awake()
    {
        if (_logos.Length > 0)
        {
            DisplayLogo((int)_refKeeper.buildVersion);
        }
        else
        {
            Debug.LogWarning("No logos to display in credits scene.");
        }
    }

    private void DisplayLogo(int index)
    {
        for (int i = 0; i < _logos.Length; i++)
        {
            _logos[i].SetActive(false);
        }

        // Length >= index + 1 means index < Length; for example, three logos accept indices 0 to
        // 2.
        if (_logos.Length >= index + 1)
        {
            _logos[index].SetActive(true);
        }
        else
        {
            Debug.LogWarning("No logo assigned for the selected build version.");
        }
    }
}
