/*
 * Offsets each vertex of the filter's mesh by a random amount between −0.1 and 0.1 along local z,
 * once in Start, then recalculates bounds, normals and tangents; MeshFilter.mesh returns an
 * instance, so the shared asset is not changed.
 */
using UnityEngine;

public class NoiseMesh : MonoBehaviour
{
    Mesh m;

    void Start()
    {
        m = GetComponent<MeshFilter>().mesh;

        Vector3[] vert = m.vertices;
        for (int i = 0; i < vert.Length; i++)
            vert[i] += new Vector3(0, 0, Random.Range(-0.1f, 0.1f));
        m.vertices = vert;
        m.RecalculateBounds();
        m.RecalculateNormals();
        m.RecalculateTangents();
    }

}
