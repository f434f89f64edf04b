using UnityEngine;

/// <summary>
/// Makes a cut piece fall like a sheet of paper: air holds up part of its weight and it sways
/// from side to side on the way down. multiplier (the Cutable's flyForce) scales both.
/// </summary>
public class FeatherFall : MonoBehaviour
{
    public float multiplier = 1f;
    /// <summary>Share of gravity the air holds up while falling, at multiplier 1; never more than 0.95.</summary>
    public float lift = 0.7f;
    /// <summary>Sideways acceleration at multiplier 1.</summary>
    public float sway = 3f;
    /// <summary>Sway cycles per second.</summary>
    public float swayRate = 0.8f;

    private Rigidbody body;
    private float phase;

    void Start()
    {
        // Each piece starts its sway at a different point, so pieces do not move in step.
        phase = Random.value * 2f * Mathf.PI;
    }

    void FixedUpdate()
    {
        if (!body)
            body = GetComponent<Rigidbody>();
        if (!body || body.isKinematic)
            return;
        phase += 2f * Mathf.PI * swayRate * Time.fixedDeltaTime;

        Vector3 side = transform.right;
        side.y = 0f;
        side = side.sqrMagnitude > 1e-4f ? side.normalized : Vector3.right;
        // Air holds the sheet up and sways it only while it falls: a kick still sends it up,
        // and a landed piece stays put.
        float falling = Mathf.Clamp01(-body.velocity.y);
        float hold = body.useGravity ? Mathf.Clamp(lift * multiplier, 0f, 0.95f) * falling : 0f;
        float s = Mathf.Sin(phase) * sway * multiplier * falling;
        body.AddForce(-Physics.gravity * hold + side * s, ForceMode.Acceleration);
        // A slight rocking turn goes with the sway.
        body.AddTorque(new Vector3(0f, 0f, Mathf.Cos(phase) * 0.5f * multiplier * falling), ForceMode.Acceleration);
    }
}
