/*
 * Plays the opening swing. Start hides and blocks the real guy. Update, paused during the menu or
 * cutscenes, turns horizontal input from the nunchuck or keyboard into alternating impulses on the
 * parent rope's Rigidbody. It calls TriggerFall once the swing tilts too far. Fall detaches the
 * swing figure, drops it to the ground, waits for WakeUp to finish, moves the real guy into place
 * and switches to the gameplay camera. It then lays the paper flat and waits for the player to
 * move before removing this component. Tuto runs alongside, and the flags firstSwing and isFall
 * tie the coroutines together.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaperGuySwing : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public CinemachineVirtualCamera camFall;
    public CinemachineVirtualCamera camGameplay;
    private bool tutoPlayed = false;
    private Rigidbody rope;
    private Paper guySwing;
    /// <summary>
    /// The direction of the last push. The next push must go the other way.
    /// </summary>
    private bool forward;
    /// <summary>
    /// True until the first push. Fall reuses it to mean that the guy has not moved yet.
    /// </summary>
    private bool firstSwing = true;
    /// <summary>
    /// Set once by TriggerFall. It stops Update, Tuto's hints and WaitForCut.
    /// </summary>
    private bool isFall;

    private AnimalsToggle _animals;

    void Start()
    {
        // The real guy stays blocked and hidden while the swing figure is shown.
        refKeeper.guy.isBlocked = true;
        refKeeper.guy.GetComponent<MeshRenderer>().enabled = false;
        guySwing = GetComponent<Paper>();
        // The rope is the parent's Rigidbody. The reference survives TriggerFall's unparenting,
        // and Fall uses it to pick a landing side.
        rope = transform.parent.GetComponent<Rigidbody>();
        _animals = GetComponent<AnimalsToggle>();
    }

    void Update()
    {
        if (refKeeper.inMenu)
            return;

        if (refKeeper.inCutscene)
            return;

        if (isFall)
            return;

        // The tutorial starts on the first Update outside the menu and cutscenes.
        if (!tutoPlayed)
        {
            tutoPlayed = true;
            StartCoroutine(Tuto());
        }

        // Before the first push, either direction works. After that, only the opposite of the last
        // push counts, with input past ±0.5.
        if (firstSwing || !forward)
            if ((refKeeper.cut.wiimoteControl ? refKeeper.cut.nunchuck.x : Input.GetAxis("Horizontal")) > 0.5f) //D or right arrow key
            {
                forward = true;
                firstSwing = false;
                guySwing.SetAnimation("SwingAvant");
                // An impulse about the rope's local z axis adds swing in the chosen direction.
                rope.AddRelativeTorque(new Vector3(0f, 0f, 1f), ForceMode.Impulse);
                refKeeper.PostEvent("Play_Swing");
            }
        if (firstSwing || forward)
            if ((refKeeper.cut.wiimoteControl ? refKeeper.cut.nunchuck.x : Input.GetAxis("Horizontal")) < -0.5f) //Q or left arrow key
            {
                forward = false;
                firstSwing = false;
                guySwing.SetAnimation("SwingArriere");
                rope.AddRelativeTorque(new Vector3(0f, 0f, -1f), ForceMode.Impulse);
                refKeeper.PostEvent("Play_Swing");
            }

        // The figure hangs facing about -z. Once forward.z rises above -0.8, about 37 degrees off
        // -z, it falls.
        if (transform.forward.z > -0.8f)
            TriggerFall();
    }

    private IEnumerator Tuto()
    {
        refKeeper.guy.isBlocked = true;

        if (refKeeper.cut.wiimoteControl)
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Joystick pour se déplacer!");
            else
                refKeeper.ShowTuto("Joystick to move!");
        }
        else
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Touches ZQSD pour se déplacer!");
            else
                refKeeper.ShowTuto("WASD keys to move!");
        }
        // Waits up to 10 seconds, or less if the first push comes sooner.
        yield return StartCoroutine(WaitForInput(10f));
        refKeeper.HideTuto();
        // If the fall happened during the first hint, the cut hint is skipped.
        if (isFall)
            yield break;

        yield return new WaitForSeconds(5f);
        if (refKeeper.cut.wiimoteControl)
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Appuie sur A et trace une ligne avec ta WiiMote pour couper!");
            else
                refKeeper.ShowTuto("Press A and draw a line with WiiMote to cut!");
        }
        else
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Clique et déplace ta souris pour couper!");

            else
                refKeeper.ShowTuto("Click and drag mouse to cut!");
        }
        // The cut hint stays up for 10 seconds, or until isFall is set.
        yield return StartCoroutine(WaitForCut());
        refKeeper.HideTuto();
    }

    IEnumerator WaitForInput(float delay)
    {
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            // Update clears firstSwing on the first push.
            if (!firstSwing)
                break;
            yield return null;
        }
    }

    IEnumerator WaitForCut()
    {
        float delay = 10f;
        while (delay > 0f && !isFall)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
    }

    public void TriggerFall()
    {
        // Update calls this every frame while tilted, so the guard makes the fall run only once.
        if (isFall)
            return;

        //Detach Guy swing
        transform.SetParent(null, true);

        // The collider and body are removed so that only Fall's interpolation moves the detached
        // figure.
        Destroy(GetComponent<BoxCollider>());
        Destroy(GetComponent<Rigidbody>());

        refKeeper.HideTuto();

        StartCoroutine(Fall());
        isFall = true;
    }

    IEnumerator Fall()
    {
        refKeeper.SwitchCamera(camFall);

        // Lands 0.5 units to the side away from the rope, at a fixed height of 2.89.
        Vector3 targetPos = new Vector3(transform.position.x + (rope.gameObject.transform.position.x - transform.position.x > 0 ? -0.5f : 0.5f), 2.89f, transform.position.z);
        Quaternion targetRot = Quaternion.LookRotation(new Vector3(0, 0, -1));

        Vector3 initPos = transform.position;
        Quaternion initRot = transform.rotation;
        float t = 0f;
        do
        {
            // Squaring t eases in. Halfway through the time, the figure has covered only a quarter
            // of the way.
            transform.position = Vector3.Lerp(initPos, targetPos, t * t);
            transform.rotation = Quaternion.Lerp(initRot, targetRot, t * t);
            t += Time.deltaTime;
            // WakeUp is requested every frame until t reaches 0.95, with Empty queued to follow
            // it.
            if (t < 0.95f)
            {
                guySwing.SetAnimation("WakeUp");
                guySwing.SetAnimationAfter("Empty");
            }
            yield return new WaitForEndOfFrame();
        } while (t < 1f);

        _animals.ToggleAnimals(true);

        refKeeper.PostEvent("Play_PPG_Fall_Swing");

        // Waits until Paper's state id changes, which is when WakeUp gives way to the next state.
        int stateWakeUp = guySwing.GetStateId();
        // The real guy is placed 3 units below the figure with a small offset, while both are
        // still hidden or blocked.
        refKeeper.guy.transform.position = transform.position - new Vector3(0.1f, 3f, 0.05f);
        do
            yield return new WaitForEndOfFrame();
        while (stateWakeUp == guySwing.GetStateId());

        refKeeper.guy.GetComponent<Paper>().ResetAnimation();
        refKeeper.guy.isBlocked = false;
        refKeeper.guy.GetComponent<MeshRenderer>().enabled = true;

        //Switch camera to gameplay function
        camGameplay.UpdateCameraState(Vector3.up, 2f);
        refKeeper.SwitchCamera(camGameplay);
        refKeeper.currentFocus = null;

        targetPos = new Vector3(transform.position.x + 0.09f, 0.09f, transform.position.z + 2.98f);
        // The figure turns to face up, so the paper lies flat on the ground.
        targetRot = Quaternion.LookRotation(new Vector3(0, 1, 0), new Vector3(0, 0, 1));

        initPos = transform.position;
        initRot = transform.rotation;

        t = 0f;
        do
        {
            transform.position = Vector3.Lerp(initPos, targetPos, t);
            transform.rotation = Quaternion.Lerp(initRot, targetRot, t);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        } while (t < 1f);

        // firstSwing now means that the guy has not moved. It stays true until WaitForMove sees
        // movement.
        firstSwing = true;
        while (firstSwing)
        {
            // Each round lasts up to 4 seconds, so the movement hint is shown again every 4
            // seconds of standing still.
            yield return StartCoroutine(WaitForMove());
        }
        
        refKeeper.HideTuto();

        // Only this component is removed, so the paper figure stays lying on the ground.
        Destroy(this);
    }

    private IEnumerator WaitForMove()
    {
        float delay = 4f;
        Vector3 checkPosition = refKeeper.guy.transform.position;
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            // Unity compares Vector3 values with a small tolerance, so tiny drift does not count
            // as moving.
            if (refKeeper.guy.transform.position != checkPosition)
            {
                firstSwing = false;
                break;
            }
            yield return null;
        }
        // The hint is shown even after movement, and Fall hides it straight away.
        if (refKeeper.cut.wiimoteControl)
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Joystick pour se déplacer!");
            else
                refKeeper.ShowTuto("Joystick to move!");
        }
        else
        {
            if (refKeeper.lang == Language.FR)
                refKeeper.ShowTuto("Touches ZQSD pour se déplacer!");
            else
                refKeeper.ShowTuto("WASD keys to move!");
        }
    }
}
