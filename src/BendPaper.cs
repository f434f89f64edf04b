/*
 * Bends a Paper's mesh along a cubic Bézier curve given by p0 to p3 in local space. Start gives
 * each vertex a curve parameter from its y (its x when the paper is horizontal) divided by the
 * paper size. Bezier then moves each vertex onto the curve along two axes, uploads the mesh,
 * recalculates its data and hands it to any MeshCollider. Update repeats the bend while isUpdate
 * is set, and Reset lays the control points out in a straight line.
 */
using UnityEngine;

[RequireComponent(typeof(Paper))]
public class BendPaper : MonoBehaviour
{
    private Mesh m;
    private Paper p;

    /// <summary>
    /// Curve parameter per vertex: a vertex at y 0.5 on a paper of size 2 gets 0.25; values outside
    /// 0 to 1 are clamped in GetPoint.
    /// </summary>
    private float[] w;

    public Mesh backup;
    public bool isUpdate;
    public bool onRuntime = true;
    private Vector3[] vert;

    public Vector3 p0, p1, p2, p3;

    // Use this for initialization
    void Start()
    {
        if (onRuntime)
        {
            p = GetComponent<Paper>();

            m = GetComponent<MeshFilter>().mesh;
            GetComponent<MeshRenderer>().enabled = true;

            ComputeWeight();
            Bezier();
        }
    }

    void ComputeWeight()
    {
        w = new float[m.vertices.Length];
        for (int i = 0; i < w.Length; i++)
        {
            if (!p.horizontal)
                w[i] = m.vertices[i].y / p.size;
            else
                w[i] = m.vertices[i].x / p.size;
        }
    }

    private void Update()
    {
        if (onRuntime)
        {
            if(isUpdate)
                Bezier();
        }
    }

    void Bezier()
    {
        // The vertex array is cached once, but because each bent axis is set to an absolute curve
        // value and w comes from the unbent mesh, repeated calls give the same shape for the same
        // control points.
        if(vert == null)
            vert = m.vertices;

        for (int i = 0; i < w.Length; i++)
        {
            Vector3 v = GetPoint(p0, p1, p2, p3, w[i]);

            // Adding the difference sets y and z (x and z when horizontal) to the curve point and
            // keeps the third axis as it was.
            if (!p.horizontal)
                vert[i] += new Vector3(0, v.y - vert[i].y, v.z - vert[i].z);
            else
                vert[i] += new Vector3(v.x - vert[i].x, 0, v.z - vert[i].z);
        }

        m.vertices = vert;
        m.RecalculateBounds();
        m.RecalculateNormals();
        m.RecalculateTangents();

        MeshCollider col = GetComponent<MeshCollider>();

        // The collider gets the bent mesh so that collisions match the visible shape.
        if (col)
            col.sharedMesh = m;
    }

    public Vector3 GetPoint(float t)
    {
        // Returns the curve point in world space.
        return transform.TransformPoint(GetPoint(p0, p1, p2, p3, t));
    }

    public Vector3 GetVelocity(float t)
    {
        // Subtracting the world position removes translation, so the result is the local tangent
        // under the transform's rotation and scale.
        return transform.TransformPoint(GetFirstDerivative(p0, p1, p2, p3, t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Evenly spaced points on a straight line make the curve linear: with size 3 the points are 0,
    /// 1, 2 and 3, and t = 0.5 maps to 1.5, so every vertex keeps its place and gets z 0.
    /// </summary>
    public void Reset()
    {
        Paper p = GetComponent<Paper>();
        if (!p.horizontal)
        {
            p0 = new Vector3(0, 0, 0);
            p1 = new Vector3(0, p.size / 3, 0);
            p2 = new Vector3(0, 2 * p.size / 3, 0);
            p3 = new Vector3(0, p.size, 0);
        }
        else
        {
            p0 = new Vector3(0, 0, 0);
            p1 = new Vector3(p.size / 3, 0, 0);
            p2 = new Vector3(2 * p.size / 3, 0, 0);
            p3 = new Vector3(p.size, 0, 0);
        }
    }

    /// <summary>
    /// Cubic Bernstein form; t is clamped, so parameters beyond the ends return p0 or p3.
    /// </summary>
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float OneMinusT = 1f - t;
        return
            OneMinusT * OneMinusT * OneMinusT * p0 +
            3f * OneMinusT * OneMinusT * t * p1 +
            3f * OneMinusT * t * t * p2 +
            t * t * t * p3;
    }

    /// <summary>
    /// Derivative of the cubic with respect to t; it is used for velocity and direction.
    /// </summary>
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float OneMinusT = 1f - t;
        return
            3f * OneMinusT * OneMinusT * (p1 - p0) +
            6f * OneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2);
    }
}
