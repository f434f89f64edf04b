/*
 * Plays a trailer video during the presentation. Start points the VideoPlayer at a disabled child
 * camera of the ReferenceKeeper's camera and begins preparing the clip. Once GoDown is set, Update
 * moves this object along its own forward axis until its local height drops below 0.15, then
 * PlayVideo starts the sound, hides the cursor, lifts the black curtain, and after a set frame
 * count renders onto the camera's near plane. When playback ends, it restores material rendering,
 * advances the Soutenance, shows the cursor and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Video;


public class TrailerManager : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField]
    private ReferenceKeeper _refKeeper;

    [SerializeField]
    private Soutenance _soutenance;

    [SerializeField]
    private float _speed;

    [SerializeField]
    private GameObject _blackCurtain;

    #endregion Serialized Fields

    #region Private Fields

    private VideoPlayer _player;

    private Camera _trailerCam;

    private IEnumerator videoCoroutine;

    #endregion Private Fields

    #region Properties

    public bool GoDown { get; set; }

    #endregion Properties

    [SerializeField]
    private float _framesBeforeFullScreen = 45;

    #region Methods

    #region UnityCalls

    // Start is called before the first frame update
    void Start()
    {
        _player = GetComponent<VideoPlayer>();
        // The trailer camera is the first child of the ReferenceKeeper's camera.
        _trailerCam = _refKeeper.cam.transform.GetChild(0).GetComponent<Camera>();

        _trailerCam.enabled = false;
        _player.targetCamera = _trailerCam;

        StartCoroutine(PrepareVideo());
    }

    IEnumerator PrepareVideo()
    {
        _player.Prepare();

        // The break ends the loop after a single 5-second wait, so the ready message comes either
        // at once or after that one wait.
        while (!_player.isPrepared)
        {
            Debug.Log("Preparing video player...");
            yield return new WaitForSeconds(5);
            break;
        }

        Debug.Log("Video player ready.");
    }

    IEnumerator PlayVideo()
    {
        _refKeeper.PostEvent("Play_PPG_TrailerPres");
        _refKeeper.ShowCursor(false);

        _player.Play();
        yield return new WaitForSeconds(0.2f);

        _blackCurtain.SetActive(false);

        // Until _framesBeforeFullScreen frames (45 by default) have played, the video keeps its
        // inspector render mode; after that it covers the trailer camera's near plane.
        while(_player.frame < _framesBeforeFullScreen)
        {
            yield return null;
        }

        _player.renderMode = VideoRenderMode.CameraNearPlane;

        while (_player.isPlaying)
        {
            yield return null;
        }

        // Switches back to material rendering before the presentation advances and this object is
        // hidden.
        _player.renderMode = VideoRenderMode.MaterialOverride;

        _soutenance.GoToNext();

        gameObject.SetActive(false);
        _refKeeper.ShowCursor(true);
    }

    // Update is called once per frame
    void Update()
    {
        if(GoDown)
        {
            transform.Translate(Vector3.forward * _speed * Time.deltaTime);

            // GoDown is cleared here, so the video is started only once for each descent.
            if (transform.localPosition.y < 0.15f)
            {
                GoDown = false;

                //Play
                if (_player.clip != null)
                {
                    // The coroutine is stored so that ToggleTrailerCam can stop it.
                    videoCoroutine = PlayVideo();
                    StartCoroutine(videoCoroutine);
                }
                else
                {
                    Debug.LogWarning("No video clip assigned to " + gameObject);
                }
            }
        }
    }

    #endregion UnityCalls

    #region CallableMethods

    /// <summary>
    /// Turning the camera off stops the video coroutine, all sound and the player, and shows the
    /// cursor before disabling the camera; turning it on only enables the camera.
    /// </summary>
    public void ToggleTrailerCam(bool active)
    {
        if(!active)
        {
            StopCoroutine(videoCoroutine);

            _refKeeper.ShowCursor(true);

            _refKeeper.PostEvent("Stop_All");

            _player.Stop();
        }

        _trailerCam.enabled = active;
    }

    #endregion CallableMethods

    #endregion Methods
}
