/*
 * Represents one captain variant. At Start it parents itself to the boat, relying on Boat.Awake
 * having registered the boat, then hides itself. SetCurrentCaptain makes it the ReferenceKeeper's
 * captain and shows its access blocker only while GuyHasRing is false. TalkAnim without a duration
 * enters the NPC dialogue; with a duration it holds Talk, then returns to Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaptainAI: MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;
    public NPC _captain;

    [SerializeField]
    private GameObject _accessBlocker;
    Paper _paper;

    private void Start()
    {
        transform.SetParent(_refKeeper.boat.transform);
        _paper = GetComponentInChildren<Paper>();
        // The captain stays hidden until another script activates it.
        gameObject.SetActive(false);
    }

    public void SetCurrentCaptain()
    {
        if (_accessBlocker)
        {
            _accessBlocker.SetActive(!_refKeeper.GuyHasRing);
        }
        _refKeeper.captain = this;
       
    }

    public void TalkAnim()
    {
        _captain.OnEnter();
    }

    public void TalkAnim(float duration)
    {
        StartCoroutine(Talk(duration));
    }

    /// <summary>
    /// Counts down by frame time, so TalkAnim(0.5f) holds Talk for about half a second.
    /// </summary>
    IEnumerator Talk(float duration)
    {
        while(duration > 0)
        {
            if (!_paper.HasNextState())
            {
                _paper.SetAnimation("Talk");
            }
            duration -= Time.deltaTime;
            yield return null;
        }

        _paper.SetAnimation("Idle");
    }

    public void AnnounceWave()
    {
        StartCoroutine(WaveWarning());
    }

    IEnumerator WaveWarning()
    {
        _captain.OnEnter();
        yield return new WaitForSeconds(3);
        _captain.OnExit();
    }
}
