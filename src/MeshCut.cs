using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cuts a paper mesh in two along a plane. Paper is flat, so the cut edges need no cap faces.
/// </summary>
public static class MeshCut
{
    /// <summary>
    /// Splits victim along the plane through point with normal (world space). The victim keeps
    /// the side behind the normal (left); a new piece gets the side the normal points to (right)
    /// and is returned. The loose piece is set flying: with isAnchored the one without the anchor
    /// (local space), else the smaller. Returns null when the plane does not cross the mesh.
    /// </summary>
    public static GameObject Cut(GameObject victim, Vector3 point, Vector3 normal)
    {
        MeshFilter filter = victim.GetComponent<MeshFilter>();
        if (!filter || !filter.sharedMesh || normal.sqrMagnitude < 1e-12f)
            return null;
        Transform tr = victim.transform;

        // The plane in local space, through three of its points, so any scale is taken into account.
        normal = normal.normalized;
        Vector3 u = Vector3.Cross(normal, Mathf.Abs(normal.y) < 0.9f ? Vector3.up : Vector3.right).normalized;
        Vector3 w = Vector3.Cross(normal, u);
        Vector3 p = tr.InverseTransformPoint(point);
        Vector3 n = Vector3.Cross(tr.InverseTransformPoint(point + u) - p, tr.InverseTransformPoint(point + w) - p);
        if (Vector3.Dot(n, tr.InverseTransformPoint(point + normal) - p) < 0f)
            n = -n;

        // Signed distance of each vertex to the plane; above 0 is the right side.
        Mesh mesh = filter.sharedMesh;
        Vector3[] verts = mesh.vertices;
        float[] d = new float[verts.Length];
        for (int i = 0; i < d.Length; i++)
            d[i] = Vector3.Dot(n, verts[i] - p);
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        Side left = new Side(verts, normals, uv, d), right = new Side(verts, normals, uv, d);
        int[] tris = mesh.triangles;
        for (int t = 0; t + 2 < tris.Length; t += 3)
        {
            int a = tris[t], b = tris[t + 1], c = tris[t + 2];
            bool ra = d[a] > 0f, rb = d[b] > 0f, rc = d[c] > 0f;
            if (ra == rb && rb == rc)
            {
                (ra ? right : left).Add(a, b, c);
                continue;
            }
            // Turn the triangle so its lone vertex (alone on its side) comes first; winding is kept.
            if (ra == rb) { int k = c; c = b; b = a; a = k; }
            else if (ra == rc) { int k = a; a = b; b = c; c = k; }
            Side lone = d[a] > 0f ? right : left, rest = lone == right ? left : right;
            lone.Tri(lone.Old(a), lone.Edge(a, b), lone.Edge(a, c));
            int ab = rest.Edge(a, b), ac = rest.Edge(a, c);
            rest.Tri(ab, rest.Old(b), rest.Old(c));
            rest.Tri(ab, rest.Old(c), ac);
        }
        if (left.tris.Count == 0 || right.tris.Count == 0)
            return null;

        Mesh leftMesh = left.ToMesh(mesh.name), rightMesh = right.ToMesh(mesh.name);
        GameObject piece = Copy(victim, rightMesh);
        filter.mesh = leftMesh;
        Fit(victim, leftMesh);
        // A cut sheet stops bending: BendPaper would keep writing the uncut mesh.
        BendPaper bend = victim.GetComponent<BendPaper>();
        if (bend)
            bend.enabled = false;

        Cutable cutable = victim.GetComponent<Cutable>();
        if (cutable)
        {
            GameObject loose;
            if (victim.GetComponent<FeatherFall>())
                loose = piece; // Already flying: the new piece flies too.
            else if (cutable.isAnchored)
                loose = Vector3.Dot(n, cutable.anchor - p) > 0f ? victim : piece;
            else
                loose = right.area < left.area ? piece : victim;
            cutable.Fly(loose);
        }
        return piece;
    }

    /// <summary>
    /// The new piece: same place, parent, layer and tag as the victim, with its renderer's
    /// material, its colliders and its Cutable settings, and the given mesh. The victim's game
    /// scripts are not copied, so they do not run a second time for the piece.
    /// </summary>
    private static GameObject Copy(GameObject victim, Mesh mesh)
    {
        Transform tr = victim.transform;
        GameObject piece = new GameObject(victim.name);
        piece.layer = victim.layer;
        piece.tag = victim.tag;
        piece.transform.SetParent(tr.parent, false);
        piece.transform.localPosition = tr.localPosition;
        piece.transform.localRotation = tr.localRotation;
        piece.transform.localScale = tr.localScale;

        piece.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer renderer = victim.GetComponent<MeshRenderer>();
        if (renderer)
        {
            MeshRenderer r = piece.AddComponent<MeshRenderer>();
            r.material = new Material(renderer.material);
            r.enabled = renderer.enabled;
        }
        MeshCollider meshCol = victim.GetComponent<MeshCollider>();
        if (meshCol)
        {
            MeshCollider c = piece.AddComponent<MeshCollider>();
            c.isTrigger = meshCol.isTrigger;
            c.enabled = meshCol.enabled;
        }
        foreach (BoxCollider box in victim.GetComponents<BoxCollider>())
        {
            BoxCollider c = piece.AddComponent<BoxCollider>();
            c.isTrigger = box.isTrigger;
            c.enabled = box.enabled;
            c.size = box.size;
        }
        Cutable cutable = victim.GetComponent<Cutable>();
        if (cutable)
        {
            Cutable c = piece.AddComponent<Cutable>();
            c.canBeCut = cutable.canBeCut;
            c.isAnchored = cutable.isAnchored;
            c.anchor = cutable.anchor;
            c.cutForce = cutable.cutForce;
            c.flyForce = cutable.flyForce;
            c.threshold = cutable.threshold;
        }
        Fit(piece, mesh);
        return piece;
    }

    /// <summary>Fits the object's colliders to its new mesh; box colliders keep their thickness.</summary>
    private static void Fit(GameObject obj, Mesh mesh)
    {
        MeshCollider meshCol = obj.GetComponent<MeshCollider>();
        if (meshCol)
            meshCol.sharedMesh = mesh;
        Bounds b = mesh.bounds;
        foreach (BoxCollider box in obj.GetComponents<BoxCollider>())
        {
            box.center = b.center;
            box.size = new Vector3(b.size.x, b.size.y, Mathf.Max(b.size.z, box.size.z));
        }
    }

    /// <summary>The triangles of one side, with the vertices they use and the ones made on the cut.</summary>
    private class Side
    {
        public readonly List<int> tris = new List<int>();
        readonly float[] d;
        public float area;
        readonly Vector3[] srcV, srcN;
        readonly Vector2[] srcUV;
        readonly List<Vector3> v = new List<Vector3>(), normals = new List<Vector3>();
        readonly List<Vector2> uv = new List<Vector2>();
        readonly Dictionary<int, int> old = new Dictionary<int, int>();
        readonly Dictionary<long, int> edges = new Dictionary<long, int>();

        public Side(Vector3[] verts, Vector3[] normals, Vector2[] uv, float[] dist)
        {
            srcV = verts;
            srcN = normals != null && normals.Length == verts.Length ? normals : null;
            srcUV = uv != null && uv.Length == verts.Length ? uv : null;
            d = dist;
        }

        public void Add(int a, int b, int c)
        {
            Tri(Old(a), Old(b), Old(c));
        }

        /// <summary>This side's index of the mesh's vertex i.</summary>
        public int Old(int i)
        {
            if (!old.TryGetValue(i, out int k))
            {
                old[i] = k = v.Count;
                Push(srcV[i], srcN != null ? srcN[i] : Vector3.zero, srcUV != null ? srcUV[i] : Vector2.zero);
            }
            return k;
        }

        /// <summary>This side's index of the vertex where edge i-j meets the plane; shared by both triangles of the edge.</summary>
        public int Edge(int i, int j)
        {
            long key = i < j ? ((long)i << 32) | (uint)j : ((long)j << 32) | (uint)i;
            if (!edges.TryGetValue(key, out int k))
            {
                edges[key] = k = v.Count;
                float f = d[i] / (d[i] - d[j]);
                Push(Vector3.Lerp(srcV[i], srcV[j], f),
                    srcN != null ? Vector3.Lerp(srcN[i], srcN[j], f).normalized : Vector3.zero,
                    srcUV != null ? Vector2.Lerp(srcUV[i], srcUV[j], f) : Vector2.zero);
            }
            return k;
        }

        /// <summary>Adds a triangle of this side's vertices; slivers of no area are left out.</summary>
        public void Tri(int a, int b, int c)
        {
            float s = Vector3.Cross(v[b] - v[a], v[c] - v[a]).magnitude / 2f;
            if (s < 1e-9f)
                return;
            area += s;
            tris.Add(a);
            tris.Add(b);
            tris.Add(c);
        }

        private void Push(Vector3 pos, Vector3 normal, Vector2 texCoord)
        {
            v.Add(pos);
            normals.Add(normal);
            uv.Add(texCoord);
        }

        public Mesh ToMesh(string name)
        {
            Mesh m = new Mesh();
            m.name = name;
            m.vertices = v.ToArray();
            if (srcN != null) m.normals = normals.ToArray();
            if (srcUV != null) m.uv = uv.ToArray();
            m.triangles = tris.ToArray();
            m.RecalculateBounds();
            return m;
        }
    }
}
