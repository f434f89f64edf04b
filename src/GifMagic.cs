/*
 * Swaps the old shop or barber object for its new version and plays the matching puff, either from
 * the Space and B keys or from an outside call to Shop or Barber.
 */
using UnityEngine;

public class GifMagic : MonoBehaviour
{
    [SerializeField] private GameObject _oldShop;
    [SerializeField] private GameObject _newShop;
    [SerializeField] private ParticleSystem _shopPuff;
    [SerializeField] private GameObject _oldBarber;
    [SerializeField] private GameObject _newBarber;
    [SerializeField] private ParticleSystem _barberPuff;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Shop();
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
            Barber();
        }
    }

    public void Shop()
    {
        _oldShop.SetActive(false);
        _newShop.SetActive(true);
        // Passing true also plays the particle systems on the puff's child objects.
        _shopPuff.Play(true);
    }

    public void Barber()
    {
        _oldBarber.SetActive(false);
        _newBarber.SetActive(true);
        _barberPuff.Play(true);
    }
}
