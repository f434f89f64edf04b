/*
 * Generates its paper visual on enable. RockHit stops and damages the boat, makes the current
 * captain talk, sound angry and play a Cut animation, then plays the impact sound. EndRock returns
 * the boat to normal speed over 2 s.
 */
using UnityEngine;
using static Cutable;

public class Rock : MonoBehaviour
{
    [SerializeField]
    private ReferenceKeeper _refKeeper;

    private void OnEnable()
    {
        GetComponent<Paper>().Generate();
    }

    public void RockHit()
    {
        _refKeeper.boat.RockShock();
        if (_refKeeper.captain) 
        {
            _refKeeper.captain.TalkAnim(0.5f);
            _ = _refKeeper.PostEvent("Play_AngryBoat", _refKeeper.captain.gameObject);
            _refKeeper.captain.GetComponentInChildren<Paper>().SetAnimationOneShot("Cut");
        }
        _ = _refKeeper.PostEvent("Play_Rock_Impact", gameObject);
    }

    public void EndRock()
    {
        _refKeeper.boat.BackToNormalSpeed(2);
    }
}
