/*
 * Moves a boat along its starting heading with a rocking pitch and a vertical bob, spawns rising
 * smoke puffs as it travels, and runs its docking and departure sequences. FixedUpdate integrates
 * moveSpeed along the starting forward into basePos. Speed changes go through one stored coroutine
 * that lerps moveSpeed; SetSpeed, BackToNormalSpeed and RockShock each stop the previous one
 * first. Awake registers the boat on the shared ReferenceKeeper, where other scripts reach it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

public class Boat : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper refKeeper;

    [SerializeField]
    private float _boatSpeedNormal = 3f;
    [SerializeField]
    private bool _initToPosition = true;

    [SerializeField]
    private Rigidbody _hingeDoor;
    [SerializeField]
    private GameObject _frontCollider;

    [SerializeField]
    private Transform _paperGuyCutscenePos;
    [SerializeField]
    private Transform _doggoBoatPos;

    [SerializeField]
    private PostProcessingProfile _seaPostProcess;

    [SerializeField]
    private Transform _initPos;

    public GameObject smokePuff;

    public float upSpeed;

    private MeshRenderer[] renderers;

    #region Navigation (Boat)
    public float amplitude = 10f;
    public float floatingAmplitude = 0.5f;
    public float moveSpeed = 0.7f;
    public float timeSpeed = 1.2f;

    /// <summary>
    /// Holds the one running speed lerp so a new request can stop it; otherwise two coroutines
    /// would write moveSpeed every frame.
    /// </summary>
    private IEnumerator speedCoroutine;
    /// <summary>
    /// Grows by 0.5 per rock hit and is passed to Damage as an absolute intensity, so after three
    /// hits Damage receives 1.5.
    /// </summary>
    private float _rocksHit;

    private float targetAngle;
    /// <summary>
    /// Phase of the rocking and bobbing, advanced by fixedDeltaTime * timeSpeed each physics step.
    /// </summary>
    private float t;
    /// <summary>
    /// Position before bobbing; the visible position is this plus a vertical cosine offset.
    /// </summary>
    private Vector3 basePos;
    private Vector3 baseForward;
    private Quaternion baseRotation;

    /// <summary>
    /// Travel since the last puff; the spacing is subtracted rather than reset, so leftover
    /// distance carries over.
    /// </summary>
    private float distance;
    public float distanceBetweenSmoke = .5f;

    /// <summary>
    /// Rises at upSpeed units per second; its z drift is Mathf.Sin(Time.deltaTime) * 0.5 per
    /// second, which stays near zero while frame times are small.
    /// </summary>
    private class FlyingPuff : MonoBehaviour
    {
        public float upSpeed;

        private void Update()
        {
            transform.position += new Vector3(0f, upSpeed, Mathf.Sin(Time.deltaTime) * 0.5f) * Time.deltaTime;
        }
    }

    void Awake()
    {
        // The template is hidden so only the activated clones made in FixedUpdate are seen.
        smokePuff.SetActive(false);

        refKeeper.boat = this;

        // Starting at _initPos also starts the boat stopped; the base pose below is captured after
        // the move, so travel begins from there.
        if (_initToPosition)
        {
            transform.position = _initPos.position;
            moveSpeed = 0;
        }
        basePos = transform.position;
        baseForward = transform.forward;
        baseRotation = transform.rotation;
        renderers = GetComponentsInChildren<MeshRenderer>();
    }

    private void FixedUpdate()
    {
        // The pitch is sin(t) * amplitude degrees around the boat's right axis; with amplitude 10
        // it swings between -10 and 10.
        Quaternion rotation = Quaternion.AngleAxis((Mathf.Sin(t) * amplitude), transform.right);

        // Only forward progress counts toward smoke: a negative moveSpeed, as set by
        // Wave.PushBoat, makes the product negative and Max clamps it to zero.
        distance += Mathf.Max(0, Vector3.Dot(baseForward, transform.forward) * moveSpeed * Time.fixedDeltaTime);
        // At most one puff per step; with spacing 0.5, a total of 0.7 spawns one and leaves 0.2
        // toward the next.
        if (distance > distanceBetweenSmoke)
        {
            distance -= distanceBetweenSmoke;
            GameObject go = Instantiate(smokePuff, smokePuff.transform.position, smokePuff.transform.rotation);
            go.SetActive(true);
            FlyingPuff puff = go.AddComponent<FlyingPuff>();
            puff.upSpeed = upSpeed;
        }
        // Progress is scaled by how closely the current heading matches the start heading, so a
        // pitched boat advances a little less than moveSpeed.
        basePos += baseForward * Vector3.Dot(baseForward, transform.forward) * moveSpeed * Time.fixedDeltaTime;

        Vector3 position = basePos;
        // The bob uses cos(t) and the pitch uses sin(t), so the two are a quarter cycle apart.
        position.y -= Mathf.Cos(t) * floatingAmplitude;
        transform.position = position;
        // The pitch is layered on the starting rotation, so the boat keeps its heading.
        transform.rotation = rotation * baseRotation;
        t += Time.fixedDeltaTime * timeSpeed;
    }

    /// <summary>
    /// Stops the boat over half a second and raises the damage level; the old lerp is stopped first
    /// so it cannot override the stop.
    /// </summary>
    public void RockShock()
    {
        if (speedCoroutine != null)
        {
            StopCoroutine(speedCoroutine);
        }

        speedCoroutine = LerpToSpeed(0, 0.5f);
        _rocksHit += 0.5f;
        Damage(_rocksHit);

        StartCoroutine(speedCoroutine);
    }

    /// <summary>
    /// Negative speeds are allowed; Wave.PushBoat passes one to drive the boat backward.
    /// </summary>
    public void SetSpeed(float speed, float timeToReach)
    {
        if (speedCoroutine != null)
        {
            StopCoroutine(speedCoroutine);
        }
        speedCoroutine = LerpToSpeed(speed, timeToReach);
        StartCoroutine(speedCoroutine);
    }

    public void BackToNormalSpeed(float timeToReach)
    {
        if (speedCoroutine != null)
        {
            StopCoroutine(speedCoroutine);
        }
        speedCoroutine = LerpToSpeed(_boatSpeedNormal, timeToReach);
        StartCoroutine(speedCoroutine);
    }

    /// <summary>
    /// Sets the value on each child renderer's material instance, because Renderer.material returns
    /// a per-renderer copy.
    /// </summary>
    public void Damage(float amount)
    {
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.material.SetFloat("_NormalIntensity", amount);
        }
    }

    /// <summary>
    /// Starts from moveSpeed as it is when started, so an interrupted lerp carries on from its
    /// current value. Going from 3 to 0 over 0.5 s gives 1.5 after 0.25 s. With timing 0 the loop
    /// is skipped and the speed is set at once.
    /// </summary>
    private IEnumerator LerpToSpeed(float speed, float timing)
    {
        float elapsedTime = 0f;
        float initialSpeed = moveSpeed;

        while (elapsedTime < timing)
        {
            moveSpeed = Mathf.Lerp(initialSpeed, speed, elapsedTime / timing);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        moveSpeed = speed;
    }

    /// <summary>
    /// Public and not tracked, unlike the speed lerp, so overlapping calls both write amplitude
    /// until each one ends.
    /// </summary>
    public IEnumerator LerpToAmplitude(float targetAmp, float timing)
    {
        float elapsedTime = 0f;
        float initialAmp = amplitude;

        while (elapsedTime < timing)
        {
            amplitude = Mathf.Lerp(initialAmp, targetAmp, elapsedTime / timing);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        amplitude = targetAmp;
    }

    private IEnumerator HitRock()
    {
        float initialAmp = amplitude;
        amplitude = 30f;

        yield return new WaitForSeconds(1);

        amplitude = initialAmp;
           
    }

    #endregion

    #region Interactions (Navigation)
    public void Disembark()
    {
        StartCoroutine(OpenBoat());
    }

    /// <summary>
    /// After a one-second pause, the door rigidbody becomes non-kinematic so physics can swing it,
    /// the front collider is removed, and the dog is unblocked.
    /// </summary>
    IEnumerator OpenBoat()
    {
        refKeeper.PostEvent("Stop_Boat_Start_Main", gameObject);
        moveSpeed = 0;
        yield return new WaitForSeconds(1);
        _ = refKeeper.PostEvent("Play_EnterHouse", gameObject);
        _hingeDoor.isKinematic = false;
        _frontCollider.SetActive(false);
        _ = refKeeper.PostEvent("Play_Boat_Off", gameObject);
        refKeeper.doggo.blocked = false;
    }

    public void Departure()
    {
        StartCoroutine(BoatDeparture());
    }

    IEnumerator BoatDeparture()
    {
        refKeeper.ToggleCutsceneBars(true);

        refKeeper.PaperGuyGoto(_paperGuyCutscenePos);
        //Son 
        _ = AkSoundEngine.SetState("Village_Music", "End");

        // A following dog gets a 5 s window to reach its boat spot; after that it is teleported
        // there with zero velocity. Without the dog, this waits only for the guy.
        if (refKeeper.DogFollowing)
        {
            float safeTimer = 5;
            refKeeper.doggo.maxSpeed = 5f;
            refKeeper.DoggoGoto(_doggoBoatPos);
            while (!refKeeper.doggo.GotoReachead)
            {
                safeTimer -= Time.deltaTime;
                if (safeTimer < 0)
                {
                    refKeeper.DoggoGoto(_doggoBoatPos);
                    refKeeper.doggo.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    refKeeper.doggo.transform.position = _doggoBoatPos.position;
                    break;
                }
                yield return null;
            }
            refKeeper.DoggoInBoat(true);
            refKeeper.doggo.blocked = true;
        }
        else
        {
            while (!refKeeper.guy.GotoReached)
            {
                yield return null;
            }
        }

        // Transition
        yield return new WaitForSeconds(1);

        _ = refKeeper.PostEvent("Play_Boat_Start_Main", gameObject);

        // Dialogue capitaine
        yield return new WaitForSeconds(2);
        // Child index 1 of the current captain is used as its dialog, and the NPC id is set before
        // TalkAnim calls OnEnter.
        if (refKeeper.captain)
        {
            GameObject dialog = refKeeper.captain.transform.GetChild(1).gameObject;
            refKeeper.captain._captain.dialog = dialog;
            dialog.SetActive(true);
            refKeeper.captain._captain.npcID = "Capitaine_LetsGo";
            refKeeper.captain.TalkAnim();
        }


        // Départ du Port
        yield return new WaitForSeconds(1);
        // Ramps to normal speed over 4 s.
        SetSpeed(_boatSpeedNormal, 4);

        // Goodbye
        yield return new WaitForSeconds(1);
        _ = refKeeper.PostEvent("Play_Boat_Bell", gameObject);
        yield return new WaitForSeconds(.3f);
        _ = refKeeper.PostEvent("Play_Boat_Bell", gameObject);

        yield return new WaitForSeconds(2);
        _ = AkSoundEngine.SetState("Boat_Music", "Boat_Music");
        _ = refKeeper.PostEvent("Play_Boat_Music");
        refKeeper.ToggleCutsceneBars(false);

        // Restores the dog speed that was raised to 5 for the walk to the boat.
        if (refKeeper.DogFollowing)
        {
            refKeeper.doggo.InitialMaxSpeed();
        }
    }
    #endregion
}
