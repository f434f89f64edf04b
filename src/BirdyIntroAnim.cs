/*
 * Keeps a bird eating with its timeline stopped until a collider tagged "Player" enters its
 * trigger. It then takes over the shared gameplay camera in refKeeper, starting from the old
 * camera's pose, turns the bird round and plays the PlayableDirector. _isAfraid and the disabled
 * BoxCollider stop the surprise from running a second time.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;

public class BirdyIntroAnim : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera _birdCam;
    public ReferenceKeeper refKeeper;

    private Paper _p;
    private PlayableDirector _director;
    private bool _isAfraid = false;
    // Start is called before the first frame update
    void Start()
    {
        _p = GetComponent<Paper>();
        _p.SetAnimation("NamNam");
        _director = GetComponent<PlayableDirector>();
        // The director is stopped so the timeline waits for Surprise.
        _director.Stop();
        transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !_isAfraid)
            Surprise();
    }

    private void Surprise()
    {
        if (refKeeper.camGameplay)
        {
            refKeeper.camGameplay.Priority = 0;
            // The old camera's pose is copied first, so the switch starts from the view the player
            // already had.
            _birdCam.transform.rotation = refKeeper.camGameplay.transform.rotation;
            _birdCam.transform.position = refKeeper.camGameplay.transform.position;
        }

        _birdCam.Priority = 20;
        refKeeper.camGameplay = _birdCam;
        // The as-cast gives null when the Body stage is not a CinemachineTrackedDolly, and
        // DogAI.FixedUpdate then does nothing.
        refKeeper.dollyCam = _birdCam.GetCinemachineComponent(CinemachineCore.Stage.Body) as CinemachineTrackedDolly;
        refKeeper.currentFocus = this.gameObject;
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        _isAfraid = true;
        _director.Play();
        GetComponent<BoxCollider>().enabled = false;
    }
}
