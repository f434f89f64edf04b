/*
 * Runs the closing cutscene as one coroutine started by PlayCutscene. Start hides every helper
 * animal, and the coroutine shows those whose ReferenceKeeper flag or debug toggle is set. It
 * walks the player character and, when following, the dog to their marks, and waits for them to
 * arrive before sending the animals in one by one. It ends by switching to the menu camera,
 * playing that camera's PlayableDirector and loading the GLOBAL_Demo scene.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

public class EndCustcene : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;

    [SerializeField] private Transform _guyTargetPos;
    [SerializeField] private Transform _doggoTargetPos;
    [SerializeField] private AnimalController _cat;
    [SerializeField] private AnimalController[] _rabbits;
    [SerializeField] private AnimalController[] _squirrels;
    [SerializeField] private Fish _fish;
    [SerializeField] private GameObject _bird;
    [SerializeField] private GameObject _title;
    [SerializeField] private CinemachineVirtualCamera _toMenuCam;

    [SerializeField] private bool _debugCat;
    [SerializeField] private bool _debugRabbits;
    [SerializeField] private bool _debugFish;
    [SerializeField] private bool _debugSquirrels;

    void Start()
    {
        _cat.gameObject.SetActive(false);
        foreach (var rabbit in _rabbits) 
        {
            rabbit.gameObject.SetActive(false);
        }
        foreach (var squirrel in _squirrels)
        {
            squirrel.gameObject.SetActive(false);
        }
        // The fish is shown and hidden through its parent object, not through the Fish object
        // itself.
        _fish.transform.parent.gameObject.SetActive(false);
    }

    public void PlayCutscene()
    {
        StartCoroutine(EndCutscene());
    }

    private IEnumerator EndCutscene()
    {
        _refKeeper.ToggleCutsceneBars(true);

        // Each group is shown here and moved later under the same flag-or-debug test, so the two
        // checks must stay in step.
        if(_refKeeper.CatHelped || _debugCat)
        {
            _cat.gameObject.SetActive(true);
        }

        if(_refKeeper.RabbitsHelped || _debugRabbits)
        {
            foreach(var rabbit in _rabbits) 
            {
                rabbit.gameObject.SetActive(true);
            }
        }

        if(_refKeeper.FishHelped || _debugFish) 
        {
            _fish.transform.parent.gameObject.SetActive(true);
        }

        if (_refKeeper.SquirrelsHelped || _debugSquirrels)
        {
            foreach (var squirrel in _squirrels)
            {
                squirrel.gameObject.SetActive(true);
            }
        }

        _refKeeper.PaperGuyGoto(_guyTargetPos);
        if (_refKeeper.DogFollowing)
        {
            _refKeeper.DoggoGoto(_doggoTargetPos);
        }

        yield return new WaitForSeconds(1);

        _refKeeper.PostEvent("Play_Music_End");
        // Polled once per frame, so the cutscene stays here until the character reports
        // GotoReached.
        while (!_refKeeper.guy.GotoReached) { yield return null; }
        _refKeeper.currentFocus = _guyTargetPos.gameObject;
        if (_refKeeper.DogFollowing)
        {
            // Waits for the dog only when DogFollowing is set, which is the same condition under
            // which DoggoGoto was called.
            while (!_refKeeper.doggo.GotoReachead) { yield return null; }
        }

        if (_refKeeper.RabbitsHelped || _debugRabbits)
        {
            // Animals leave 0.2 s apart, and the wait follows the last one too, so four rabbits
            // take 0.8 s before the next group starts.
            foreach (AnimalController rabbit in _rabbits)
            {
                rabbit.AnimalGoTo(0);
                yield return new WaitForSeconds(.2f);
            }
        }

        if (_refKeeper.SquirrelsHelped || _debugSquirrels)
        {
            foreach (AnimalController squirrel in _squirrels)
            {
                squirrel.AnimalGoTo(0);
                yield return new WaitForSeconds(.2f);
            }
        }

        if (_refKeeper.FishHelped || _debugFish)
        {
            // The coroutine does not wait after SetForce, so the later steps run straight on.
            _fish.SetForce(0.1f);
        }

        if (_refKeeper.CatHelped || _debugCat)
        {
            _cat.AnimalGoTo(0);

            if (_refKeeper.DogFollowing)
            {
                // The cat is tracked to within 0.1 units of the dog's mark; only then are the
                // cat's controller disabled, the dog deactivated and the ten-second friends
                // animation started alongside this coroutine.
                while (Vector3.Distance(_cat.transform.position, _doggoTargetPos.position) > 0.1f) 
                {
                    yield return null; 
                }
                _cat.enabled = false;
                _refKeeper.doggo.Deactivate();
                StartCoroutine(CatFriendsAnimation());
            }
        }

        // From here to the scene load takes 13.5 s: 0.5 before waving, 2 before the director
        // plays, 10 for it, and 1 after the bars are removed.
        yield return new WaitForSeconds(.5f);
        _refKeeper.guy.ChangeBehavior(Character.BehaviorType.WAVING);

        // Cinemachine shows the live virtual camera with the highest priority, so raising it hands
        // the shot to _toMenuCam.
        _toMenuCam.Priority = 25;

        yield return new WaitForSeconds(2f);
        _toMenuCam.GetComponent<PlayableDirector>().Play();
        yield return new WaitForSeconds(10f);
        _refKeeper.ToggleCutsceneBars(false);
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("GLOBAL_Demo");
    }

    /// <summary>
    /// Calls SetAnimation every frame for ten seconds rather than once, between start and stop
    /// sound events that are both posted with the cat's GameObject.
    /// </summary>
    private IEnumerator CatFriendsAnimation()
    {
        float timer = 10f;
        Paper paper = _cat.GetComponent<Paper>();

        _refKeeper.PostEvent("Play_Cat_Pourring", _cat.gameObject);

        while (timer > 0f)
        {
            paper.SetAnimation("Friends");
            timer -= Time.deltaTime;

            yield return null;
        }

        _refKeeper.PostEvent("Stop_Cat_Pourring", _cat.gameObject);
    }
}
