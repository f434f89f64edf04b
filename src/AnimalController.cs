/*
 * Moves an animal along a route of NPCWaypoint children, switching between walk and idle
 * animations from FixedUpdate. Awake copies each waypoint's transform and delay into parallel
 * arrays, and Start places the animal on the first stop. While auto play is on, FixedUpdate counts
 * the current stop's delay down, and GotoNextWaypoint then picks the next index and swaps the
 * per-step delegate to GotoBehavior. On arrival the delegate goes back to IdleBehavior. A blocking
 * stop turns auto play off until AnimalGoTo or AnimalGoToAndDeactivate moves the animal on.
 */
using UnityEngine;

public class AnimalController : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private Transform _animalWaypoints;
    [SerializeField] private bool _canReverse = true;
    [SerializeField] private bool _fullAuto;
    [SerializeField] private bool _playSound = true;
    [SerializeField] private float _speed;

    /// <summary>
    /// Parallel to _waypoints and in the order GetComponentsInChildren returns them, so index i in
    /// all three arrays refers to the same stop.
    /// </summary>
    private Transform[] _waypointsTrans;
    private NPCWaypoint[] _waypoints;
    private float[] _delays;
    private Paper _anim;
    /// <summary>
    /// True while the index climbs toward the last stop, false while it walks back toward the
    /// first.
    /// </summary>
    private bool _next = true;
    /// <summary>
    /// Tracks which way the animal faces, so each 180° turn in UpdateTarget happens once per change
    /// of direction.
    /// </summary>
    private bool _lookForward = true;

    /// <summary>
    /// Step run on every FixedUpdate: IdleBehavior while stopped, GotoBehavior while travelling.
    /// </summary>
    private System.Action behav;
    
    private Transform target;
    private Transform previousTarget;
    private float _idleTimer;
    private int _currentTargetIndex;
    private bool _isMoving;

    public bool PlayAuto 
    {
        get { return _fullAuto; }
        set { _fullAuto = value; }
    }

    private void Awake()
    {
        _anim = GetComponent<Paper>();
        target = transform;

        _waypoints = _animalWaypoints.GetComponentsInChildren<NPCWaypoint>();
        _waypointsTrans = new Transform[_waypoints.Length];
        _delays = new float[_waypoints.Length];

        for (int i = 0; i < _waypoints.Length; i++)
        {
            NPCWaypoint wp = _waypoints[i];
            _waypointsTrans[i] = wp.transform;
            _delays[i] = wp.delay;
        }
    }

    private void Start()
    {
        // Needs at least one waypoint child; the animal starts on stop 0 and waits that stop's
        // delay before its first move.
        transform.position = _waypointsTrans[0].position;
        target = _waypointsTrans[0];
        _idleTimer = _delays[0];
        behav = IdleBehavior;
    }

    private void FixedUpdate()
    {
        // The timer runs only while stopped; with a fixed step of 0.02 s, a delay of 2 ends after
        // about 100 steps and the next leg starts.
        if (PlayAuto && !_isMoving)
        {
            _idleTimer -= Time.fixedDeltaTime;

            if (_idleTimer < 0f)
                GotoNextWaypoint();
        }

        behav();
    }

    private void UpdateTarget(int index)
    {
        previousTarget = target;
        target = _waypointsTrans[index];
        _idleTimer = _delays[index];

        Vector3 previousPosition = previousTarget.localPosition;
        Vector3 currentPosition = target.localPosition;

        // Facing follows the x of the local positions: going from x 3 to x 1 while facing forward
        // turns the animal 180° about Y; equal x keeps the current facing.
        if (_lookForward && previousPosition.x > currentPosition.x)
        {
            transform.localRotation *= Quaternion.Euler(0f, 180f, 0f);
            _lookForward = false;
        }
        else if (!_lookForward && previousPosition.x < currentPosition.x)
        {
            transform.localRotation *= Quaternion.Euler(0f, 180f, 0f);
            _lookForward = true;
        }
    }

    public void AnimalGoTo(int index)
    {
        // Ignored unless index names the stop the animal is standing at and it is not moving; a
        // successful call also switches auto play back on.
        if (index == _currentTargetIndex && !_isMoving)
            GotoNextWaypoint();
    }

    public void AnimalGoToAndDeactivate(int index)
    {
        if (index == _currentTargetIndex && !_isMoving)
            GotoNextWaypoint();

        // The block flag is cleared even when the move was skipped, so later arrivals at this stop
        // no longer stop auto play.
        _waypoints[index].blockObject = false;
    }

    private void GotoNextWaypoint()
    {
        // A route of one waypoint has nowhere to go, so the animal stays at its only stop.
        if (_waypointsTrans.Length < 2)
            return;

        // With three stops the index goes 0, 1, 2, and reaching 2 sets _next to false; it then
        // walks back 1, 0, and reaching 0 sets _next to true again.
        if (_next)
        {
            _currentTargetIndex++;

            if (_currentTargetIndex == _waypointsTrans.Length - 1)
                _next = false;
        }
        else
        {
            // Without reversing, the animal stays at the last stop; _isMoving stays false, so
            // FixedUpdate calls this again each step once the timer is below zero.
            if (!_canReverse)
                return;

            _currentTargetIndex--;

            if (_currentTargetIndex == 0)
                _next = true;
        }

        UpdateTarget(_currentTargetIndex);

        behav = GotoBehavior;
        _isMoving = true;
        // Setting PlayAuto here lets a manual AnimalGoTo call resume automatic cycling after a
        // blocking stop.
        PlayAuto = true;
    }

    private void IdleBehavior()
    {
        if (!_anim.HasNextState())
            _anim.SetAnimation("Idle");
    }

    private void GotoBehavior()
    {
        // While the Paper reports a queued state, both the walk animation and the movement pause.
        if (!_anim.HasNextState())
        {
            _anim.SetAnimation("Walk");

            //play sound when anim is in right footstep frame
            if (_anim.GetFrame() == 1 && _playSound)
                _refKeeper.PostEvent("Play_Animals_Footsteps", gameObject);

            transform.position = Vector3.MoveTowards(transform.position, target.position, _speed * Time.fixedDeltaTime);

            // Arrival counts within 0.1 units, and the position is not snapped onto the target.
            if (Vector3.Distance(transform.position, target.position) < 0.1f)
            {
                // A destroyObject stop switches the whole GameObject off; a blockObject stop
                // leaves it idle with auto play off.
                if (_waypoints[_currentTargetIndex].destroyObject)
                    gameObject.SetActive(false);

                if (_waypoints[_currentTargetIndex].blockObject)
                    PlayAuto = false;

                _isMoving = false;
                behav = IdleBehavior;
            }
        }
    }
}
