/*
 * Runs the kraken fight. KrakenAttack stops the boat, raises its rocking, gives the fight camera
 * priority and staggers the tentacles in. Each big-tentacle cut is reported to
 * IncrementTentaclesCut, which brings in the fifth and sixth big tentacles and ends the attack on
 * the sixth cut. EndAttack records puzzle success, sinks the small tentacles, restores the boat,
 * drops camera priority, swaps the sailing captain for the happy one and rings the bell.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

public class KrakenManager : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;
    [SerializeField]
    private Tentacle[] _bigTentacles;
    [SerializeField]
    private SmallTentacle[] _smallTentacles;
    public CinemachineVirtualCamera _cam;

    [SerializeField]
    private GameObject _captainSailing;
    [SerializeField]
    private GameObject _captainHappy;

    Boat _boat;
    /// <summary>
    /// Captured at Start so EndAttack can restore the rocking the boat had before the fight.
    /// </summary>
    float _initialAmplitude;
    /// <summary>
    /// Only the values 2, 4 and 6 trigger anything.
    /// </summary>
    int _bigTentaclesCut;

    [SerializeField]
    private float _timeToReach = 3;
    [SerializeField]
    private float _fightAmplitude = 5;

    void Start()
    {
        _boat = _refKeeper.boat;
        _initialAmplitude = _boat.amplitude;
    }

    public void KrakenAttack()
    {
        _boat.SetSpeed(0, _timeToReach);
        StartCoroutine(_boat.LerpToAmplitude(_fightAmplitude, 2));
        _cam.Priority = 25;
        StartCoroutine(SpawnTentacles());
    }

    IEnumerator SpawnTentacles()
    {
        yield return new WaitForSeconds(1);
        // Guards against there being no current captain.
        if (_refKeeper.captain)
        {
            _refKeeper.captain.TalkAnim(1f);
        }

        _refKeeper.PostEvent("Play_Capitaine_Krakot", _boat.gameObject);

        // Timed from KrakenAttack, the small tentacles rise at 1 s and the first four big ones at
        // 2, 2.5, 3.5 and 4 s.
        for (int i = 0; i < _smallTentacles.Length; i++)
        {
            _smallTentacles[i].ShowSmallTentacle();
        }

        yield return new WaitForSeconds(1);

        // _bigTentacles needs at least six entries: indices 0 to 3 here, and 4 and 5 in
        // IncrementTentaclesCut.
        _bigTentacles[0].ShowTentacle();
        yield return new WaitForSeconds(.5f);
        _bigTentacles[1].ShowTentacle();
        yield return new WaitForSeconds(1);
        _bigTentacles[2].ShowTentacle();
        yield return new WaitForSeconds(.5f);
        _bigTentacles[3].ShowTentacle();
    }

    public void IncrementTentaclesCut()
    {
        _bigTentaclesCut++;

        // Cuts 1 to 6 give nothing, tentacle 4, nothing, tentacle 5, nothing, then the end. A
        // seventh cut matches no case and does nothing.
        switch (_bigTentaclesCut)
        {
            case 2:
                _bigTentacles[4].ShowTentacle();
                break;
            case 4:
                _bigTentacles[5].ShowTentacle();
                break;
            case 6:
                StartCoroutine(EndAttack());
                break;
        }
    }

    public IEnumerator EndAttack()
    {
        _refKeeper.PuzzleSuccess(2);
        _ = AkSoundEngine.SetState("Boat_Music", "End");
        foreach (SmallTentacle tentacle in _smallTentacles)
        {
            // Small tentacles that already sank destroyed themselves, and Unity's null check skips
            // them.
            if (tentacle)
            {
                tentacle.OnCut();
            }
        }

        // Rocking returns to its pre-fight value over 1 s while the boat accelerates to 4 over 3
        // s, then eases to 2 after the victory line.
        StartCoroutine(_boat.LerpToAmplitude(_initialAmplitude, 1));
        _boat.SetSpeed(4, 3);
        _cam.Priority = 0;
        yield return new WaitForSeconds(2);
        if (_refKeeper.captain)
        {
            _refKeeper.captain.TalkAnim(1.5f);
            _ = _refKeeper.PostEvent("Play_Capitaine_Victory", _refKeeper.captain.gameObject);
        }

        yield return new WaitForSeconds(3);
        _boat.SetSpeed(2, 5);

        yield return new WaitForSeconds(5);
        // The captain swap comes 10 s after EndAttack starts (2 + 3 + 5).
        _captainSailing.SetActive(false);
        _captainHappy.SetActive(true);
        _captainHappy.GetComponent<CaptainAI>().SetCurrentCaptain();

        _ = _refKeeper.PostEvent("Play_Boat_Bell", gameObject);
        yield return new WaitForSeconds(.3f);
        _ = _refKeeper.PostEvent("Play_Boat_Bell", gameObject);
        yield return new WaitForSeconds(.3f);
        _ = _refKeeper.PostEvent("Play_Boat_Bell", gameObject);
    }
}
