/*
 * Plays wing-flap and peck sounds on given frames of two Paper animation states, whose ids are
 * looked up once by name in Start. Each sound has a latch flag, so it posts once while its
 * condition holds and re-arms as soon as the state or frame changes.
 */
using UnityEngine;

public class BirdSound : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;

    private Paper _paper;
    private bool _flySoundPlayed;
    private bool _namSoundPlayed;
    private int _flyId;
    private int _namId;
    
    public bool _playSound = true;

    private void Start()
    {
        _paper = GetComponent<Paper>();

        _flyId = _paper.GetId("Vol");
        _namId = _paper.GetId("NamNam");
    }

    private void Update()
    {
        if (!_playSound)
            return;

        if (_paper.GetStateId() == _flyId && _paper.GetFrame() == 1)
        {
            if (!_flySoundPlayed)
            {
                _refKeeper.PostEvent("Play_Bird_WingFlap", gameObject);
                _flySoundPlayed = true;
            }
        }
        else
            _flySoundPlayed = false;

        // Frames 5 and 7 share one latch, but frame 6 in between clears it, so one peck cycle can
        // post the sound twice.
        if (_paper.GetStateId() == _namId && (_paper.GetFrame() == 5 || _paper.GetFrame() == 7))
        {
            if (!_namSoundPlayed)
            {
                _refKeeper.PostEvent("Play_Bird_Peck", gameObject);
                _namSoundPlayed = true;
            }
        }
        else
            _namSoundPlayed = false;
    }
}
