/*
 * Posts Play_Duck_Couac from a Paper animation while it is in its Idle or Walk state and on frame
 * 13, 25 or 29. _couacSoundPlayed latches after posting and clears on any other frame or state, so
 * the event fires once per visit to one of those frames, even if a frame lasts several updates.
 */
using UnityEngine;

public class DuckSound : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    private Paper _paper;
    private bool _couacSoundPlayed = false;
    private int _idleId;
    private int _walkId;

    public bool _playSound = true;

    private void Start()
    {
        _paper = GetComponent<Paper>();
        _idleId = _paper.GetId("Idle");
        _walkId = _paper.GetId("Walk");
    }

    private void Update()
    {
        if (!_playSound)
        {
            return;
        }

        if (_paper.GetStateId() == _idleId || _paper.GetStateId() == _walkId)
        {
            if (_paper.GetFrame() == 13 || _paper.GetFrame() == 25 || _paper.GetFrame() == 29)
            {
                if (!_couacSoundPlayed)
                {
                    _refKeeper.PostEvent("Play_Duck_Couac", gameObject);
                    _couacSoundPlayed = true;
                }
            }
            else
            {
                _couacSoundPlayed = false;
            }
        }
        else
        {
            _couacSoundPlayed = false;
        }
    }
}
