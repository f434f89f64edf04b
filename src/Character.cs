/*
 * Moves the paper character along the horizontal tangent of the dolly camera's path, choosing
 * animation, speed, facing and footstep timing from the active behavior. ChangeBehavior stores
 * that behavior as a delegate. FixedUpdate calls the delegate each physics step with stick or
 * keyboard input and the path tangent, then restores the vertical velocity so gravity is kept.
 * NORMAL, INSIDE, HASRING, WAVING and OLD are remembered as the resting behavior, which GOTO
 * returns to once its target is reached. With a swing ring, NORMAL and INSIDE both switch to the
 * ring behavior.
 */
using UnityEngine;

[RequireComponent(typeof(Paper))]
public class Character : MonoBehaviour
{
    public Paper paper;
    Rigidbody rb;

    //Speed for normal                  behavior
    public float speed = .12f;

    //Speed for scared                  behavior
    public float scaredSpeed = .3f;

    //Speed for Wind                    behavior
    public float windSpeedRight;
    public float windSpeedLeft;

    //Speed for inside and hasRing      behavior
    public float walkSpeed;

    //IsBlocked prevent him for walking
    public bool isBlocked = false;

    //If windOrientation isright
    public bool windRight { get; set; }

    /// <summary>
    /// Facing flag; FixedUpdate turns the character toward one side of the path or the other based
    /// on it.
    /// </summary>
    private bool lookForward = true;

    /// <summary>
    /// Countdown in seconds before the idle animation switches to Dance. It is reset to timerIdle
    /// whenever the character moves.
    /// </summary>
    private float _timerIdle;
    public float timerIdle = 5f;

    //Ring
    public SwingRing swingRingPrefab;
    private SwingRing currentRing;
    public bool HasRing { get; set; }

    //For goto     behaviour
    public Transform targetGoto;
    public bool GotoReached { get; set; }

    //Refs
    public ReferenceKeeper refKeeper;

    //Footsteps sound
    private int _footStepLeft = 0;
    /// <summary>
    /// Animation frames on which a footstep sound plays. ChangeBehavior sets a pair for each
    /// walking behavior.
    /// </summary>
    private int _footstepRight = 0;

    public bool PlayFootsteps { get; set; }

    //Behavior

    public enum BehaviorType { NORMAL, SCARED, WIND, INSIDE, GOTO, HASRING, CHECKINSIDE, WAVING, OLD }
    /// <summary>
    /// Current behavior, called each FixedUpdate with the input vector and the flattened path
    /// tangent.
    /// </summary>
    private System.Action<Vector2, Vector3> behav;
    /// <summary>
    /// Last resting behavior, stored as an int of BehaviorType; SCARED, WIND and GOTO leave it
    /// unchanged.
    /// </summary>
    private int previousBehavior;

    /// <summary>
    /// Set by INSIDE and cleared by NORMAL, so CHECKINSIDE can return to the matching one.
    /// </summary>
    private bool isInside;
    /// <summary>
    /// True while the animation sits on a footstep frame, so each step posts its sound only once.
    /// </summary>
    private bool isPlayed;

    public float timerBehavior;

    #region Unity Methods
    void Awake()
    {
        refKeeper.guy = this;

        // The NORMAL branch uses neither paper nor rb, so it can run before they are fetched
        // below.
        ChangeBehavior(BehaviorType.NORMAL);
        _timerIdle = timerIdle;
        paper = GetComponent<Paper>();
        rb = GetComponent<Rigidbody>();

        PlayFootsteps = true;
        AkSoundEngine.SetSwitch("Footsteps_Material", "Forest", gameObject);
    }

    private void FixedUpdate()
    {
        timerBehavior -= Time.deltaTime;
        // Without a dolly camera the character is not moved and its behavior is not run.
        if (!refKeeper.dollyCam) { return; }
        float verticalVelocity = rb.velocity.y;
        // Horizontal velocity is cleared each step. A behavior that sets none, such as GOTO,
        // WAVING or WIND without input, therefore leaves the character still horizontally.
        rb.velocity = new Vector3(0f, verticalVelocity, 0f);
        // Tangent of the dolly path at its current position, flattened and normalised. Input x
        // moves along it and input y moves across it.
        Vector3 direction = refKeeper.dollyCam.m_Path.EvaluateTangent(refKeeper.dollyCam.m_PathPosition);
        direction.y = 0;
        direction.Normalize();

        if (!isBlocked)
        {
            Vector2 input;
            if (refKeeper.cut.wiimoteControl)
            {
                input = refKeeper.cut.nunchuck;
            }
            else
            {
                input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            }

            behav(input, direction);
        }
        else
        {
            // A blocked character still runs its behavior with zero input, so it plays its idle
            // animation and stops.
            behav(Vector2.zero, direction);
        }

        rb.velocity = new Vector3(rb.velocity.x, verticalVelocity, rb.velocity.z);
        // Faces along the horizontal perpendicular of the tangent, flipped by lookForward.
        transform.rotation = Quaternion.LookRotation(Vector3.Cross(direction, Vector3.up) * (lookForward ? -1 : 1));
    }
    #endregion Unity Methods

    #region Behaviors
    public void ChangeBehavior(BehaviorType type)
    {
        switch (type)
        {
            case BehaviorType.NORMAL:

                //Des-sling the doggo and the player
                isInside = false;
                // isInside is updated before the ring check so CHECKINSIDE stays correct while the
                // ring redirects to HASRING.
                if (HasRing)
                {
                    ChangeBehavior(BehaviorType.HASRING);
                }
                else
                {
                    if (refKeeper.doggo)
                    {
                        refKeeper.doggo.InitialMaxSpeed();
                    }

                    previousBehavior = (int)type;

                    _footStepLeft = 4;
                    _footstepRight = 9;

                    behav = NormalBehavior;
                }
                break;
            case BehaviorType.SCARED:
                _footStepLeft = 4;
                _footstepRight = 8;

                behav = ScaredBehavior;
                break;
            case BehaviorType.WIND:

                // Facing is fixed from the wind side on entry; WindBehavior never changes it.
                lookForward = !windRight;

                _footStepLeft = 2;
                _footstepRight = 6;

                behav = WindBehavior;
                break;

            case BehaviorType.INSIDE:
                isInside = true;
                if (HasRing)
                {
                    ChangeBehavior(BehaviorType.HASRING);
                }
                else
                {
                    if (refKeeper.doggo)
                    {
                        refKeeper.doggo.maxSpeed = walkSpeed;
                    }

                    previousBehavior = (int)type;

                    _footStepLeft = 1;
                    _footstepRight = 5;

                    behav = InsideBehavior;
                }
                break;
            case BehaviorType.GOTO:
                // GotoReached stays false until GotoBehavior gets within 0.3 units of targetGoto.
                // previousBehavior is kept so GotoBehavior can return to it.
                GotoReached = false;
                behav = GotoBehavior;
                break;
            case BehaviorType.HASRING:

                if (refKeeper.doggo)
                {
                    refKeeper.doggo.maxSpeed = walkSpeed;
                }

                previousBehavior = (int)type;

                _footStepLeft = 3;
                _footstepRight = 7;

                behav = HasRingBehavior;
                break;
            // Re-enters INSIDE or NORMAL according to the last isInside value.
            case BehaviorType.CHECKINSIDE:
                if (isInside)
                {
                    ChangeBehavior(BehaviorType.INSIDE);
                }
                else
                {
                    ChangeBehavior(BehaviorType.NORMAL);
                }
                break;
            case BehaviorType.WAVING:
                previousBehavior = (int)type;
                // The ring's component is turned off and the ring is pinned to a fixed local pose,
                // turned 180 degrees, for the wave.
                if (HasRing)
                {
                    currentRing.enabled = false;
                    currentRing.transform.localPosition = new Vector3(0.05f, 1.1f, -0.01f);
                    currentRing.transform.localRotation *= Quaternion.Euler(0, 180, 0);
                }
                lookForward = false;
                paper.SetAnimation("Wave_Transition");
                paper.SetAnimationAfter("Wave");
                // WavingBehavior is empty, so the character stays put until another behavior is
                // chosen.
                behav = WavingBehavior;
                break;
            case BehaviorType.OLD:
                previousBehavior = (int)type;
                behav = OldBehavior;
                break;
            default:
                behav = NormalBehavior;
                break;
        }
    }

    /// <summary>
    /// Moves the transform directly toward targetGoto, with animation and speed taken from
    /// previousBehavior. After INSIDE, for example, it plays Walk_Inside at walkSpeed and re-enters
    /// INSIDE on arrival. After WAVING it falls to the default Run at speed, then starts the wave
    /// again.
    /// </summary>
    private void GotoBehavior(Vector2 input, Vector3 tangent)
    {
        float speedT = 0f;

        switch (previousBehavior)
        {
            case ((int)BehaviorType.NORMAL):
                paper.SetAnimation("Run");
                speedT = speed;
                break;
            case ((int)BehaviorType.INSIDE):
                paper.SetAnimation("Walk_Inside");
                speedT = walkSpeed;
                break;
            case ((int)BehaviorType.HASRING):
                paper.SetAnimation("Walk_Ring");
                speedT = walkSpeed;
                break;
            case ((int)BehaviorType.OLD):
                paper.SetAnimation("Walk_Old");
                speedT = walkSpeed;
                break;
            default:
                paper.SetAnimation("Run");
                speedT = speed;
                break;
        }

        if (PlayFootsteps)
        {
            PlayFootstepSound();
        }

        if (HasRing)
        {
            currentRing.isWalking = true;
        }

        // Faces forward when the direction to the target has a positive component along the
        // tangent.
        lookForward = Vector3.Dot(targetGoto.position - transform.position, tangent) > 0;


        if (HasRing)
        {
            currentRing.lookForward = lookForward;
        }

        // Moves at most speedT times the fixed step per call, so speedT is in units per second.
        transform.position = Vector3.MoveTowards(transform.position, targetGoto.position, speedT * Time.fixedDeltaTime);

        // Arrival also resets the idle countdown.
        if (Vector3.Distance(transform.position, targetGoto.position) < 0.3f)
        {
            GotoReached = true;
            _timerIdle = timerIdle;
            ChangeBehavior((BehaviorType)previousBehavior);
        }
    }

    /// <summary>
    /// The ring is made a child of the character and given the Paper for animation and the current
    /// facing. The footstep material switches to Buoy.
    /// </summary>
    public void AttachSwingRing()
    {
        AkSoundEngine.SetSwitch("Footsteps_Material", "Buoy", gameObject);
        currentRing = Object.Instantiate(swingRingPrefab, transform);
        currentRing.Initialize();
        currentRing.characterAnim = paper;
        currentRing.lookForward = lookForward;
        HasRing = true;
        ChangeBehavior(BehaviorType.HASRING);
    }

    /// <summary>
    /// Input above 0.05 squared length (about 0.22 long) counts as moving.
    /// </summary>
    private void NormalBehavior(Vector2 input, Vector3 tangent)
    {
        if (input.sqrMagnitude > 0.05f)
        {
            paper.SetAnimation("Run");

            if (PlayFootsteps)
            {
                PlayFootstepSound();
            }

            _timerIdle = timerIdle;
        }
        else
        {
            // The countdown pauses while blocked, so a blocked character stays on Idle. With
            // timerIdle 5, Dance starts after 5 seconds without input.
            if (!isBlocked){
                _timerIdle -= Time.deltaTime;
            }
            
            if (_timerIdle < 0)
            {
                paper.SetAnimation("Dance");
            }
            else
            {
                paper.SetAnimation("Idle");
            }
        }

        // Velocity scales linearly with input: x moves along the tangent and y across it, so full
        // x moves at speed units per second.
        rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * speed;

        // Facing changes only past ±0.05 on x; smaller values keep the last facing.
        if (input.x < -0.05f)
        {
            lookForward = false;
        }
        else if (input.x > 0.05f)
        {
            lookForward = true;
        }

    }

    private void ScaredBehavior(Vector2 input, Vector3 tangent)
    {

        if (input.sqrMagnitude > 0.05f)
        {
            if (input.x < -0.05f)
            {
                paper.SetAnimation("Walk_Fear_Backward");
            }
            else
            {
                paper.SetAnimation("Walk_Fear_Forward");
            }

            if (PlayFootsteps)
            {
                PlayFootstepSound();
            }

            _timerIdle = timerIdle;
        }
        else
        {
            paper.SetAnimation("Idle_Fear");
        }

        rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * scaredSpeed;
        // Scared always faces backward; the sign of x only picks the forward or backward fear
        // walk.
        lookForward = false;
    }

    private void WindBehavior(Vector2 input, Vector3 tangent)
    {
        // Speed depends on direction: windSpeedLeft for x below -0.05 and windSpeedRight
        // otherwise. There is no idle countdown here.
        if (input.sqrMagnitude > 0.05f)
        {
            if (input.x < -0.05f)
            {
                paper.SetAnimation("Walk_Wind_Forward");
                rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * windSpeedLeft;
            }
            else
            {
                paper.SetAnimation("Walk_Wind_Backward");
                rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * windSpeedRight;
            }

            if (PlayFootsteps)
            {
                PlayFootstepSound();
            }

            _timerIdle = timerIdle;
        }
        else
        {
            paper.SetAnimation("Idle_Wind_Backward");
        }
    }

    private void InsideBehavior(Vector2 input, Vector3 tangent)
    {
        if (input.sqrMagnitude > 0.05f)
        {
            paper.SetAnimation("Walk_Inside");

            // Checks frames 1 and 5 directly, the same pair ChangeBehavior sets for INSIDE.
            if (paper.GetFrame() == 1 || paper.GetFrame() == 5)
            {
                if (!isPlayed)
                {
                    AkSoundEngine.PostEvent("Play_Footsteps_PaperGuy", gameObject);
                }
                isPlayed = true;
            }
            else
            {
                isPlayed = false;
            }

            _timerIdle = timerIdle;
        }
        else
        {
            if (!isBlocked){
                _timerIdle -= Time.deltaTime;
            }
            
            if (_timerIdle < 0)
            {
                paper.SetAnimation("Dance");
            }
            else
            {
                paper.SetAnimation("Idle");
            }
        }

        rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * walkSpeed;

        if (input.x < -0.05f)
        {
            lookForward = false;
        }
        else if (input.x > 0.05f)
        {
            lookForward = true;
        }
    }

    private void HasRingBehavior(Vector2 input, Vector3 tangent)
    {
        if (input.sqrMagnitude > 0.05f)
        {
            paper.SetAnimation("Walk_Ring");

            if (PlayFootsteps)
            {
                PlayFootstepSound();
            }

            // Tells the ring whether to animate walking; the facing is passed to it at the end of
            // each step.
            currentRing.isWalking = true;
        }
        else
        {
            paper.SetAnimation("Idle_Ring");
            currentRing.isWalking = false;
        }

        rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * walkSpeed;

        if (input.x < -0.05f)
        {
            lookForward = false;
        }
        else if (input.x > 0.05f)
        {
            lookForward = true;
        }

        currentRing.lookForward = lookForward;
    }

    private void WavingBehavior(Vector2 input, Vector3 tangent)
    {
        
    }

    /// <summary>
    /// Posts the sound once when the animation reaches a footstep frame. With frames 4 and 9, the
    /// sequence 3, 4, 4, 5 posts only at the first 4, and frame 5 resets isPlayed.
    /// </summary>
    private void PlayFootstepSound()
    {
        if ((paper.GetFrame() == _footStepLeft) || (paper.GetFrame() == _footstepRight))
        {
            if (!isPlayed)
            {
                AkSoundEngine.PostEvent("Play_Footsteps_PaperGuy", gameObject);
            }
            isPlayed = true;
        }
        else
        {
            isPlayed = false;
        }
    }

    /// <summary>
    /// Old movement at walkSpeed, with no footstep sounds and no idle countdown.
    /// </summary>
    private void OldBehavior(Vector2 input, Vector3 tangent)
    {
        if (input.sqrMagnitude > 0.05f)
        {
            paper.SetAnimation("Walk_Old");
        }
        else
        {
            paper.SetAnimation("Idle_Old");
        }

        rb.velocity = ((tangent * input.x) + (Vector3.Cross(tangent, Vector3.up) * input.y)) * walkSpeed;

        if (input.x < -0.05f)
        {
            lookForward = false;
        }
        else if (input.x > 0.05f)
        {
            lookForward = true;
        }
    }
    #endregion Behaviors
}
