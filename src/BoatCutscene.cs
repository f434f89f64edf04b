/*
 * Plays the boat cutscene. StartCutscene raises a virtual camera's priority, plays its timeline,
 * focuses on this object and ramps the boat to speed 3. A coroutine then releases smoke at 3.85 s
 * and speeds the boat up to 6. Pressing Space unloads three sea scenes and shows a text object.
 * EndCutscene zeroes moveSpeed directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BoatCutscene : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;
    [SerializeField]
    private Cinemachine.CinemachineVirtualCamera _cam;
    [SerializeField]
    private ParticleSystem _smoke;
    [SerializeField]
    private GameObject _text;

    private Boat _boatControl;

    private void Awake()
    {
        _boatControl = GetComponent<Boat>();
    }

    public void StartCutscene()
    {
        _cam.Priority = 25;
        _cam.GetComponent<UnityEngine.Playables.PlayableDirector>().Play();
        _refKeeper.currentFocus = gameObject;
        StartCoroutine(Smoke());
        _boatControl.SetSpeed(3f, 3f);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SceneManager.UnloadSceneAsync("Boat");
            SceneManager.UnloadSceneAsync("Village_Sea");
            SceneManager.UnloadSceneAsync("Sea_Storm");
            _text.SetActive(true);
        }
    }

    private IEnumerator Smoke()
    {
        yield return new WaitForSeconds(3.85f);
        // Unparenting leaves the smoke where it was released instead of moving with the boat.
        _smoke.transform.parent = null;
        _smoke.Play();
        yield return new WaitForSeconds(1);
        _boatControl.SetSpeed(6f, 2f);
    }

    public void EndCutscene()
    {
        _boatControl.moveSpeed = 0f;
    }
}
