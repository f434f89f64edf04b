/*
 * Makes an object hop vertically. force drops by gravity each physics step and moves the object
 * until it lands back at its starting height, where force resets. The tilt follows force. SetForce
 * and AddForce start or add to a hop.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
    private float force = 0f;
    private float initHeight;
    private Quaternion initRot;
    public float angleAmount = 90f;
    public float gravity = 0.25f;

    // Start is called before the first frame update
    void Start()
    {
        initRot = transform.localRotation;
        initHeight = transform.position.y;
    }

    void FixedUpdate()
    {
        force -= Time.fixedDeltaTime * gravity;
        // The × 60 makes force a distance per 60 Hz frame. Force 0.1 moves 0.1 × 0.02 × 60 = 0.12
        // units in a 0.02 s step.
        transform.position += new Vector3(0f, force, 0f) * Time.fixedDeltaTime * 60f;
        if (transform.position.y <= initHeight)
        {
            force = 0f;
            transform.position = new Vector3(transform.position.x, initHeight, transform.position.z);
        }
        float angle = force * angleAmount;
        // Only the downward tilt is capped, at -90 degrees. Upward tilt is not limited.
        if (angle < -90f)
            angle = -90f;
        // The tilt is about the current forward axis and is applied on top of the starting
        // rotation.
        transform.localRotation = Quaternion.AngleAxis(angle, transform.forward) * initRot;
    }

    public void SetForce(float amount)
    {
        force = amount;
    }

    public void AddForce(float amount)
    {
        force += amount;
    }
}
