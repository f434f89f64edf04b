/*
 * Marks an object as sliceable. HandleEvent notifies OnCut subscribers, wind triggers push its
 * Rigidbody, and Fly turns a cut piece into a falling, spinning body.
 */
using UnityEngine;

public class Cutable : MonoBehaviour
{
    public bool canBeCut = true;
    public bool isAnchored;
    public Vector3 anchor;

    public float cutForce = 1f;
    public float flyForce = 1f;
    public float threshold = 2f;

    Rigidbody rigid;
    Wind wind;

    /// <summary>
    /// The slicing camera clears this on each ray hit and sets it after the cut, so duplicate hits
    /// in one slice cut the object once.
    /// </summary>
    internal bool isCut;
    public event EventCut OnCut;
    public delegate void EventCut();

    public void HandleEvent()
    {
        if (OnCut != null)
        {
            OnCut();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (!wind)
        {
            // The first Wind found is cached, and its direction is reused on each later trigger
            // stay.
            wind = other.GetComponent<Wind>();
        }

        if (wind)
        {
            if (!rigid)
            {
                rigid = GetComponent<Rigidbody>();
            }
            rigid.AddForce(wind.direction * 10);
        }
    }

    public void Fly(GameObject obj)
    {
        // Works from the given object's own Cutable settings. An existing FeatherFall means the
        // piece already flies, so a second call adds nothing.
        if (obj.GetComponent<FeatherFall>()) { return; }

        Cutable cutable = obj.GetComponent<Cutable>();
        Rigidbody r = obj.AddComponent<Rigidbody>();
        r.mass = .4f;
        r.drag = .85f;
        r.angularDrag = .6f;
        // The upward impulse is 1.5 to 2.5 times cutForce.
        r.AddForce(new Vector3(0, 1.5f + Random.value, 0) * cutable.cutForce, ForceMode.Impulse);
        r.AddTorque(new Vector3(2f + Random.value, Random.value, Random.value) * cutable.cutForce, ForceMode.Impulse);

        FeatherFall feather = obj.AddComponent<FeatherFall>();
        feather.multiplier = cutable.flyForce;

        BoxCollider b = obj.AddComponent<BoxCollider>();
        // The added collider is thickened by 0.05 along z.
        b.size += new Vector3(0, 0, .05f);
    }
}
