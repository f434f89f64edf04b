/*
 * Watches how much a cut object shrinks, taking its area as the y by z size of its renderer bounds
 * at enable. After each cut it measures again. Below percent of the starting area it invokes
 * events with the current piece; otherwise it subscribes again to keep watching, following
 * refKeeper.rightObject when the piece has FeatherFall.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class TriggerEvent : UnityEvent<GameObject> { }

public class TriggerPercent : MonoBehaviour
{
	public ReferenceKeeper refKeeper;
	public TriggerEvent events;
	[Range(0, 100)] public float percent = 5;
	private float initSize;

    private GameObject obj;

    private Cutable.EventCut ComputeFunc;

    private void OnEnable()
    {
        Vector3 objSize = gameObject.GetComponent<MeshRenderer>().bounds.size;
        initSize = objSize.y * objSize.z;

        obj = gameObject;
        ComputeFunc = new Cutable.EventCut(OnCut);
        GetComponent<Cutable>().OnCut += ComputeFunc;
    }

    private void OnCut()
    {
        obj.GetComponent<Cutable>().OnCut -= ComputeFunc;

        Vector3 newSize = obj.GetComponent<MeshRenderer>().bounds.size;
        // For example, a 2 by 5 start gives an area of 10, so at the default 5 percent the event
        // fires once the area drops below 0.5.
        if (newSize.y * newSize.z < initSize * percent / 100)
        {
            if (obj.GetComponent<FeatherFall>())
            {
                obj = refKeeper.rightObject;
            }
            events.Invoke(obj);
        }
        else
        {
            if (obj.GetComponent<FeatherFall>())
            {
                obj = refKeeper.rightObject;
            }
            obj.GetComponent<Cutable>().OnCut += ComputeFunc;
        }
    }
}
