/*
 * Moves a wave along its local negative x at Speed until it is cut. PushBoat plays the impact
 * sound, makes the captain react and drives the boat backward at the wave's speed. EndWave stops
 * the wave, disables its push-back trigger and restores normal boat speed. A cut ends the wave and
 * sinks either the wave or, when a FeatherFall is present, the ReferenceKeeper's rightObject until
 * it drops below y = -20.
 */
using System.Collections;
using UnityEngine;
using static Cutable;

public class Wave : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;
    [SerializeField]
    private Trigger _pushBackTrigger;

    public float Speed { get; set; }
    bool _isCut = false;
    EventCut EndFunc;

    private void OnEnable()
    {
        // The delegate is stored so FallWave can unsubscribe the same instance.
        EndFunc = new EventCut(OnCut);
        GetComponent<Cutable>().OnCut += EndFunc;

        GetComponent<Paper>().Generate();
    }

    private void FixedUpdate()
    {
        if (!_isCut)
        {
            transform.Translate(-1f * Speed * Time.fixedDeltaTime, 0, 0);
        }
    }

    public void PushBoat()
    {
        _ = _refKeeper.PostEvent("Play_Wave_Impact", gameObject);
        if (_refKeeper.captain)
        {
            _refKeeper.captain.TalkAnim(0.5f);
            _ = _refKeeper.PostEvent("Play_AngryBoat", _refKeeper.captain.gameObject);
        }
        _refKeeper.boat.SetSpeed(-Speed, 1);
    }

    public void EndWave()
    {
        _isCut = true;
        _refKeeper.boat.BackToNormalSpeed(2);
        if (_pushBackTrigger)
        {
            _pushBackTrigger.enabled = false;
        }
    }

    public void OnCut()
    {
        EndWave();
        if (GetComponent<FeatherFall>())
        {
            StartCoroutine(FallWave(_refKeeper.rightObject));
        }
        else
        {
            StartCoroutine(FallWave(gameObject));
        }
    }

    IEnumerator FallWave(GameObject obj)
    {
        _ = _refKeeper.PostEvent("Play_Wave_Cut", gameObject);
        // After this, further Cutable cuts no longer reach OnCut.
        GetComponent<Cutable>().OnCut -= EndFunc;
        while (true)
        {
            // Moves down and back in local space at Speed on both axes, using frame time.
            obj.transform.Translate(-1f * Speed * Time.deltaTime, -1f * Speed * Time.deltaTime, 0);
            if (obj.transform.position.y < -20f)
            {
                Destroy(obj);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
