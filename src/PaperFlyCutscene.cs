/*
 * Blows refKeeper.fallenMenu away in a short cutscene. It switches to the cutscene camera and
 * bars, makes the Rigidbody non-kinematic and pushes it for about two seconds, hides it, then
 * restores the view and disables this object.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PaperFlyCutscene : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper refKeeper;
    [SerializeField] private Vector3 _windForce;
    [SerializeField] private Vector3 _windTorque;
    [SerializeField] private CinemachineVirtualCamera cutsceneCam;

    public void TriggerCutscene()
    {
        // Without a fallenMenu there is nothing to blow away, so nothing starts.
        if (refKeeper.fallenMenu == null) { return; }

        StartCoroutine(PaperFly());
    }

    private IEnumerator PaperFly()
    {
        refKeeper.fallenMenu.layer = 10;
        if (cutsceneCam)
        {
            cutsceneCam.Priority = 100;
        }
        refKeeper.ToggleCutsceneBars(true);

        yield return new WaitForSeconds(1);

        float delay = 2;
        Rigidbody rigid = refKeeper.fallenMenu.GetComponent<Rigidbody>();
        rigid.isKinematic = false;

        // Force and torque are added every physics step for 2 s, so their total does not depend on
        // the frame rate.
        while (delay > 0)
        {
            rigid.AddForce(_windForce * 10f);
            rigid.AddTorque(_windTorque * 10f);
            // After a fixed-update wait, Time.deltaTime equals the fixed step, so the loop runs
            // about 2 / fixedDeltaTime times, for example 100 at 0.02 s.
            delay -= Time.deltaTime;

            yield return new WaitForFixedUpdate();
        }

        refKeeper.fallenMenu.SetActive(false);

        yield return new WaitForSeconds(1);
        refKeeper.ToggleCutsceneBars(false);
        if (cutsceneCam)
        {
            cutsceneCam.Priority = 0;
        }
        gameObject.SetActive(false);
    }
}
