/*
 * On the first cut of the attached Cutable, gives both this object and refKeeper.rightObject a
 * ConstantForce set to force, destroying any FeatherFall on each first. The handler unsubscribes
 * itself, so later cuts do nothing until OnEnable subscribes again.
 */
using UnityEngine;

public class AddForce : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public Vector3 force;

    private Cutable.EventCut DownFunc;

    private void OnEnable()
    {
        // Kept in a field so the same delegate instance can be removed in OnDisable and in OnCut.
        DownFunc = new Cutable.EventCut(OnCut);
        GetComponent<Cutable>().OnCut += DownFunc;
    }

    private void OnDisable()
    {
        GetComponent<Cutable>().OnCut -= DownFunc;
    }

    private void OnCut()
    {
        GetComponent<Cutable>().OnCut -= DownFunc;

        if (GetComponent<FeatherFall>())
        {
            Destroy(GetComponent<FeatherFall>());
        }

        if (refKeeper.rightObject.GetComponent<FeatherFall>())
        {
            Destroy(refKeeper.rightObject.GetComponent<FeatherFall>());
        }

        if (!GetComponent<ConstantForce>())
        {
            gameObject.AddComponent<ConstantForce>();
        }
        GetComponent<ConstantForce>().force = force;

        if (!refKeeper.rightObject.GetComponent<ConstantForce>())
        {
            refKeeper.rightObject.AddComponent<ConstantForce>();
        }
        refKeeper.rightObject.GetComponent<ConstantForce>().force = force;
    }
}
