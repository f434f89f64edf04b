/*
 * Moves a dog along the path of refKeeper.dollyCam, relative to refKeeper.guy. Each FixedUpdate
 * takes the flattened path tangent at the camera's path position and passes it to the delegate
 * behav. behav is one of the idle, walk, goto or waypoint routines, and these reassign behav among
 * themselves. Idle switches to walk beyond distanceFollow, and walk switches back inside
 * distanceStop. Goto and GotoWaypoints are called from outside and set GotoReachead on arrival.
 * Activate and Deactivate switch visibility, collision, gravity and panting. Awake registers the
 * dog in refKeeper.doggo, so refKeeper must be assigned before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogAI : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public bool IsFollowing { get; set; }
    public bool blocked = false;
    [SerializeField]
    private bool _debugDoggo = false;
    public float timerStanding = 2f;
    public float distanceFollow = 5f;
    public float distanceStop = 3f;
    public float maxSpeed = 6f;
    public bool muted = true;
    /// <summary>
    /// Holds the inspector maxSpeed from Awake, so InitialMaxSpeed can restore it after maxSpeed is
    /// changed at runtime.
    /// </summary>
    private float _maxSpeed;
    /// <summary>
    /// Sets how long idle keeps standing before it sits. Deactivate raises it to 60 seconds.
    /// </summary>
    private float _timerStanding;
    public bool Aboard { get; set; }
    private Paper paper;
    private Vector3 targetPos;
    /// <summary>
    /// Counts down in IdleBehavior. While it is above zero the dog stands, and after that it sits.
    /// </summary>
    private float idleTimer;
    /// <summary>
    /// The current behaviour, called once per physics step with the horizontal path tangent.
    /// </summary>
    private System.Action<Vector3> behav;
    private Rigidbody rb;
    private bool pantingPlaying = false;
    private bool lookForward = false;

    #region Goto event
    //Goto event
    public bool GotoReachead { get; set; }
    public Transform targetGoto = null;
    /// <summary>
    /// Waypoints still to visit, front first, filled by GotoWaypoints.
    /// </summary>
    private Queue<Transform> targetsGoto;
    #endregion

    private void Awake()
    {
        refKeeper.doggo = this;
        _maxSpeed = maxSpeed;
        targetsGoto = new Queue<Transform>();
        // With debug on, the dog becomes active at once instead of waiting for an Activate call.
        if(_debugDoggo)
            Activate();
    }

    // Start is called before the first frame update
    void Start()
    {
        paper = GetComponent<Paper>();
        rb = GetComponent<Rigidbody>();
        _timerStanding = timerStanding;

        behav = IdleBehavior;
    }

    public void Activate()
    {
        IsFollowing = true;
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<CapsuleCollider>().enabled = true;
        GetComponent<Rigidbody>().useGravity = true;
        blocked = false;
        muted = false;
        _timerStanding = timerStanding;
    }

    public void Deactivate()
    {
        IsFollowing = false;
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<Rigidbody>().useGravity = false;
        blocked = true;
        muted = true;
        if(pantingPlaying)
        {
            refKeeper.PostEvent("Stop_Dog_Panting", gameObject);
            pantingPlaying = false;
        }
        // A 60 second standing timer keeps the hidden dog in the standing pose for a minute if it
        // is shown again without Activate.
        _timerStanding = 60f;
        idleTimer = _timerStanding;
    }

    void FixedUpdate()
    {
        // Without a dolly camera there is no path to orient against, so the dog neither moves nor
        // turns.
        if (!refKeeper.dollyCam)
            return;

        Vector3 tangent = refKeeper.dollyCam.m_Path.EvaluateTangent(refKeeper.dollyCam.m_PathPosition);
        tangent.y = 0f;
        tangent.Normalize();

        behav(tangent);

        // Behaviours move the transform directly, so horizontal physics velocity is cleared and
        // only the vertical part from gravity is kept.
        rb.velocity = new Vector3(0f, rb.velocity.y, 0f);

        //Rotate according to normal
        transform.rotation = Quaternion.LookRotation(Vector3.Cross(tangent, Vector3.up) * (lookForward ? -1 : 1)); //Cross product for the normal
    }

    public void InitialMaxSpeed()
    {
        maxSpeed = _maxSpeed;
    }

    #region Behavior

    private void IdleBehavior(Vector3 tangent)
    {
        // Animations change only when Paper reports no queued next state, so a queued state is not
        // cut off.
        if(idleTimer > 0f && !paper.HasNextState())
            paper.SetAnimation("Idle_Standing");
        else if(!paper.HasNextState())
            paper.SetAnimation("Idle_Sit");

        if (!pantingPlaying && !muted)
        {
            refKeeper.PostEvent("Play_Dog_Panting", gameObject);
            pantingPlaying = true;
        }
        
        idleTimer -= Time.fixedDeltaTime;

        // Squared distances avoid a square root. With distanceFollow 5 the check is sqrMagnitude >
        // 25.
        if ((transform.position - refKeeper.guy.transform.position).sqrMagnitude > distanceFollow * distanceFollow)
            behav = WalkBehavior;

        // lookForward is true when the dog is ahead of the guy along the tangent. FixedUpdate then
        // flips the facing from the path normal.
        lookForward = Vector3.Dot(transform.position - refKeeper.guy.transform.position, tangent) > 0f;
    }

    private void WalkBehavior(Vector3 tangent)
    {
        // While blocked, walking falls back to idle logic, which sits the dog in place. Idle may
        // hand control back here each step while the guy is still far away.
        if (blocked)
        {
            IdleBehavior(tangent);

            return;
        }

        // Resetting the timer makes the next idle period start by standing.
        idleTimer = _timerStanding;
        if (pantingPlaying)
        {
            refKeeper.PostEvent("Stop_Dog_Panting", gameObject);
            pantingPlaying = false;
        }
        if (!paper.HasNextState())
            paper.SetAnimation("Walk");

        //Moving toward the player
        targetPos = refKeeper.guy.transform.position;
            
        // The step is capped at maxSpeed per second. With maxSpeed 6 and a 0.02 s fixed step, that
        // is at most 0.12 units per step.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, maxSpeed * Time.fixedDeltaTime);

        lookForward = Vector3.Dot(transform.position - refKeeper.guy.transform.position, tangent) > 0f;

        // distanceStop being below distanceFollow leaves a band, 3 to 5 units by default, where
        // the dog keeps its current behaviour instead of flickering.
        if ((transform.position - refKeeper.guy.transform.position).sqrMagnitude < distanceStop * distanceStop)
        {
            behav = IdleBehavior;
            idleTimer = _timerStanding;
        }
    }
    #endregion

    #region GotoEvent

    /// <summary>
    /// The goto routines ignore blocked, so a Goto call moves the dog even while a DogBlocker holds
    /// it.
    /// </summary>
    public void Goto(Transform pos)
    {
        targetGoto = pos;
        GotoReachead = false;
        behav = GotoBehavior;
    }

    public void GotoWaypoints(Transform waypoints)
    {
        targetsGoto.Clear();
        GotoReachead = false;
        // Enumerating a Transform yields its direct children in order, and each child becomes a
        // waypoint.
        foreach(Transform point in waypoints)
        {
            targetsGoto.Enqueue(point);
        }
        behav = GotoWaypointsBehavior;
    }

    void GotoBehavior(Vector3 tangent)
    {
        if (!paper.HasNextState())
            paper.SetAnimation("Walk");
        // The test is reversed compared with idle because the vector here points from the dog to
        // the target.
        lookForward = !(Vector3.Dot(targetGoto.position - transform.position, tangent) > 0f);

        transform.position = Vector3.MoveTowards(transform.position, targetGoto.position, maxSpeed * Time.fixedDeltaTime);

        // MoveTowards never overshoots, so the dog reaches the target, and 0.1 is the arrival
        // tolerance.
        if (Vector3.Distance(transform.position, targetGoto.position) < 0.1f)
        {
            GotoReachead = true;
            behav = IdleBehavior;
            idleTimer = _timerStanding;
        }
            
    }

    void GotoWaypointsBehavior(Vector3 tangent)
    {
        if (!paper.HasNextState())
            paper.SetAnimation("Walk");
        Transform currTarget = targetsGoto.Peek();
        lookForward = !(Vector3.Dot(currTarget.position - transform.position, tangent) > 0f);

        transform.position = Vector3.MoveTowards(transform.position, currTarget.position, maxSpeed * Time.fixedDeltaTime);

        if (Vector3.Distance(transform.position, currTarget.position) < 0.1f)
        {
            // Removing the reached waypoint makes the next one the target on the following step.
            targetsGoto.Dequeue();
            if (targetsGoto.Count == 0)
            {
                GotoReachead = true;
                behav = IdleBehavior;
                idleTimer = _timerStanding;
            }
        }
    }
    #endregion
}
