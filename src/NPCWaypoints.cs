/*
 * Walks an NPC through a list of NPCMovement steps, each giving a destination, a travel time and a
 * wait before leaving. While IsAuto is set and the NPC is idle, Update adds up waiting time and
 * then calls TriggerAnim, which starts the Move coroutine. Move lerps to the destination over
 * timeToReach and then picks the next index. At either end it reverses when allowed, turning every
 * destination 180°; otherwise it turns auto mode off and can destroy the object.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class NPCMovement
{
    public Transform destination;
    public float timeToReach;
    public float delay;
}

public class NPCWaypoints : MonoBehaviour
{
    public bool IsAuto { get; set; }

    [SerializeField] private NPCMovement[] waypoints;
    [SerializeField] private bool _canReverse;
    [SerializeField] private bool _playOnAwake;
    [SerializeField] private bool _destroyAfterAnim;
    [SerializeField] private bool _immediateOnAuto = true;

    private int currentPos;
    private Paper anim;

    private float elapsedTime;

    private bool isMoving;
    private bool isReversing;

    private NPCMovement _currentWaypoint;

    private void Awake()
    {
        anim = GetComponent<Paper>();

        // With several steps the first target is index 1; with a single step it is index 0, and an
        // empty array fails on the next line.
        if (waypoints.Length > 1)
            currentPos = 1;

        _currentWaypoint = waypoints[currentPos];

        // Starting at the full delay makes the NPC leave on the first auto Update, because any
        // added deltaTime pushes the total past the delay.
        if (_immediateOnAuto)
            elapsedTime = _currentWaypoint.delay;

        if (_playOnAwake)
            IsAuto = true;
    }

    private void Update()
    {
        if (IsAuto && !isMoving)
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime > _currentWaypoint.delay)
            {
                TriggerAnim();
                elapsedTime = 0f;
            }
        }
    }

    public void TriggerAnim()
    {
        anim.SetAnimation("Walk");
        StartCoroutine(Move(_currentWaypoint.timeToReach));

    }

    IEnumerator Move(float timing)
    {
        isMoving = true;

        float _elapsedTime = 0;
        Vector3 pos = transform.position;
        Vector3 newPos = _currentWaypoint.destination.position;

        // The NPC takes the destination's rotation before it starts moving.
        transform.localRotation = _currentWaypoint.destination.localRotation;

        while (_elapsedTime < timing)
        {
            // Linear by time: with a timing of 2, the NPC is halfway after 1 s; a timing of 0
            // skips the loop and snaps to the destination.
            transform.position = Vector3.Lerp(pos, newPos, _elapsedTime / timing);
            _elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.position = newPos;
        anim.SetAnimation("Idle");

        // With a single step, isMoving stays true, so Update never starts another move.
        if (waypoints.Length == 1)
        {
            if (_destroyAfterAnim)
                Destroy(gameObject);

            yield break;
        }

        if (!isReversing)
        {
            if (currentPos == waypoints.Length - 1)
            {
                if (_canReverse)
                {
                    ReverseOrientations();
                    currentPos--;
                    isReversing = true;
                }
                else
                {
                    // isMoving stays true after this exit, so setting IsAuto again later does not
                    // restart movement.
                    IsAuto = false;

                    if (_destroyAfterAnim)
                        Destroy(gameObject);

                    yield break;
                }
            }
            else
                currentPos++;
        }
        else
        {
            if (currentPos == 0)
            {
                if (_canReverse)
                {
                    ReverseOrientations();
                    currentPos++;
                    isReversing = false;
                }
                else
                {
                    IsAuto = false;

                    if (_destroyAfterAnim)
                        Destroy(gameObject);
                    else
                        yield break;
                }
            }
            else
                currentPos--;
        }

        _currentWaypoint = waypoints[currentPos];

        // Cleared last, so Update waits the new step's delay before the next move.
        isMoving = false;
    }

    private void ReverseOrientations()
    {
        for (int i = 0; i < waypoints.Length; i++)
        {
            Transform wp = waypoints[i].destination;
            wp.localRotation *= Quaternion.Euler(0f, 180f, 0f);
        }
    }
}
