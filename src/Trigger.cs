/*
 * Fires triggerForward or triggerBackward when the target, or the player character if no target is
 * set, crosses a plane near this object. The forward plane faces transform.forward and sits half
 * of distanceBetween ahead when twoSide is set. The backward plane faces the other way, the same
 * distance behind. Update compares each side with the previous frame's, so only a move onto the
 * positive side counts, and only within size of that plane's anchor. flipFlop makes the two
 * directions alternate.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public GameObject target;
    public bool oneShot;
    private bool backwardTrig;
    private bool forwardTrig;

    public UnityEvent triggerForward;
    public UnityEvent triggerBackward;

    private Plane p;
    private bool prevSideForward;
    private bool prevSideBackward;
    public bool twoSide = true;
    public float distanceBetween = 1;
    public float size = 10;
    public bool flipFlop = true;

    private void Start()
    {
        // The starting sides are recorded so that an object already past a plane does not fire on
        // the first frame.
        p = new Plane(transform.forward, transform.position + transform.forward * distanceBetween / 2 * (twoSide ? 1 : 0));
        if (target != null)
        {
            prevSideForward = p.GetSide(target.transform.position);
        }
        else
        {
            prevSideForward = p.GetSide(refKeeper.guy.transform.position);
        }
        if (twoSide)
        {
            p.SetNormalAndPosition(-transform.forward, transform.position - transform.forward * distanceBetween / 2);
            if (target != null)
            {
                prevSideBackward = p.GetSide(target.transform.position);
            }
            else
            {
                prevSideBackward = p.GetSide(refKeeper.guy.transform.position);
            }
        }
    }

    private void Update()
    {
        // Without flipFlop, or with a single plane, the latches are cleared every frame, so every
        // fresh crossing fires again.
        if (!flipFlop || !twoSide)
        {
            forwardTrig = false;
            backwardTrig = false;
        }

        Vector3 position = target != null ? target.transform.position : refKeeper.guy.transform.position;
        bool side;

        Vector3 p1 = transform.position + transform.forward * distanceBetween / 2 * (twoSide ? 1 : 0);
        p.SetNormalAndPosition(transform.forward, p1);
        side = p.GetSide(position);
        if (side && !forwardTrig && !prevSideForward)
        {
            // Squared distances avoid a square root: with size 10, the object must be less than 10
            // units from p1, that is, under 100 squared.
            if ((position - p1).sqrMagnitude < size * size)
            {
                PassForward();
            }
        }
        prevSideForward = side;

        if (twoSide)
        {
            Vector3 p2 = transform.position - transform.forward * distanceBetween / 2;
            p.SetNormalAndPosition(-transform.forward, p2);
            side = p.GetSide(position);
            if (side && !backwardTrig && !prevSideBackward)
            {
                if ((position - p2).sqrMagnitude < size * size)
                {
                    PassBackward();
                }
            }
            prevSideBackward = side;
        }
    }

    public void PassForward()
    {
        triggerForward.Invoke();
        if (flipFlop)
        {
            forwardTrig = true;
            backwardTrig = false;
        }
        if (oneShot)
        {
            Destroy(this);
        }
    }

    public void PassBackward()
    {
        triggerBackward.Invoke();
        if (flipFlop)
        {
            forwardTrig = false;
            backwardTrig = true;
        }
        if (oneShot)
        {
            Destroy(this);
        }
    }
}
