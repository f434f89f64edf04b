/*
 * Rotates this wall between its starting rotation and an opened one. OpenWall sets the target only
 * when it changes and posts the enter or exit sound. Update turns toward the target each frame
 * and, with _blockPlayer set, keeps the player blocked until the wall is within 0.1 degrees of it.
 */
using UnityEngine;

public class HouseOpening : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;

    private bool block = false;
    [SerializeField] bool openRight = true;
    [SerializeField] float angle = 85;
    [SerializeField] private float _speed = 1;
    private bool _isOpen = false;
    [SerializeField] private bool _blockPlayer = true;

    Quaternion closeRot;
    Quaternion openRot;
    System.Collections.IEnumerator coroutine;

    void Start()
    {
        closeRot = transform.rotation;
        // The open rotation turns by angle about the object's right axis, negated when openRight
        // is set, applied on top of the closed rotation.
        openRot = Quaternion.AngleAxis(angle, transform.right * (openRight ? -1 : 1)) * closeRot;
    }

    public void OpenWall(bool open)
    {
        if (_isOpen != open)
        {
            _isOpen = open;

            if (_blockPlayer)
            {
                block = true;
                _refKeeper.ToggleBlockPlayer(true);
            }

            if (open)
            {
                _refKeeper.PostEvent("Play_EnterHouse");
            }
            else
            {
                _refKeeper.PostEvent("Play_ExitHouse");
            }
        }
    }

    void Update()
    {
        // The step is angle times _speed degrees per second, so the default 85 degrees at speed 1
        // opens or closes in about one second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, _isOpen ? openRot : closeRot, Time.deltaTime * angle * _speed);

        if (_blockPlayer && block)
        {
            if (Quaternion.Angle(transform.rotation, _isOpen ? openRot : closeRot) < 0.1f)
            {
                block = false;
                _refKeeper.ToggleBlockPlayer(false);
            }
        }
    }
}
