// Stand-in for the Unity engine (UnityEngine): meshes, renderers, materials, textures, sprites,
// particles, animators, text meshes and cameras. Nothing is drawn; the data the game reads back is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Vertex data of a model. Arrays given and returned are copies, as in Unity.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector3[] _tangents = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        /// <summary>The MeshFilter that owns this mesh as its own instance, if any.</summary>
        internal object owner;

        public Bounds bounds { get; set; }

        /// <summary>Setting the vertices also recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set { _vertices = Copy(value); RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = Copy(value); }
        /// <summary>Tangent directions (Unity's xyz; the handedness w is left out, nothing is drawn).</summary>
        public Vector3[] tangents => (Vector3[])_tangents.Clone();
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = Copy(value); }
        public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = Copy(value); }

        private static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        /// <summary>A separate mesh with the same data.</summary>
        internal Mesh Duplicate()
        {
            // The arrays are never changed in place, so the copy may share them.
            return new Mesh
            {
                name = name, _vertices = _vertices, _normals = _normals, _tangents = _tangents,
                _uv = _uv, _triangles = _triangles, bounds = bounds
            };
        }

        public void Clear()
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector3[0];
            _uv = new Vector2[0]; _triangles = new int[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The box enclosing every vertex.</summary>
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the average of the normals of the triangles using it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]).normalized;
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>
        /// Each vertex tangent is the average direction in which the texture's u grows across the
        /// triangles using it, made perpendicular to the vertex normal.
        /// </summary>
        public void RecalculateTangents()
        {
            int count = _vertices.Length;
            Vector3[] tan = new Vector3[count];
            if (_uv.Length == count && _normals.Length == count)
            {
                for (int i = 0; i + 2 < _triangles.Length; i += 3)
                {
                    int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                    Vector3 e1 = _vertices[b] - _vertices[a], e2 = _vertices[c] - _vertices[a];
                    Vector2 d1 = _uv[b] - _uv[a], d2 = _uv[c] - _uv[a];
                    float det = d1.x * d2.y - d2.x * d1.y;
                    if (Mathf.Abs(det) < 1e-12f)
                        continue;
                    Vector3 s = (e1 * d2.y - e2 * d1.y) / det;
                    tan[a] += s; tan[b] += s; tan[c] += s;
                }
                for (int i = 0; i < count; i++)
                    tan[i] = (tan[i] - _normals[i] * Vector3.Dot(_normals[i], tan[i])).normalized;
            }
            _tangents = tan;
        }
    }

    /// <summary>Holds the mesh an object is drawn with.</summary>
    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }

        /// <summary>This filter's own mesh: the first read replaces a shared mesh with a copy of it.</summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null)
                    _mesh = new Mesh { owner = this };
                else if (!object.ReferenceEquals(_mesh.owner, this))
                {
                    _mesh = _mesh.Duplicate();
                    _mesh.owner = this;
                }
                return _mesh;
            }
            set
            {
                _mesh = value;
                if (value != null)
                    value.owner = this;
            }
        }
    }

    /// <summary>Draws the object with a material.</summary>
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get => _material; set => _material = value; }

        /// <summary>This renderer's own material: the first read replaces a shared one with a copy.</summary>
        public Material material
        {
            get
            {
                if (_material == null)
                    _material = new Material { owner = this };
                else if (!object.ReferenceEquals(_material.owner, this))
                    _material = new Material(_material) { owner = this };
                return _material;
            }
            set
            {
                _material = value;
                if (value != null)
                    value.owner = this;
            }
        }

        /// <summary>World-space box around the eight corners of the mesh bounds as the transform places them.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh m = filter != null ? filter.sharedMesh : null;
                if (m == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = b.center + Vector3.Scale(b.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    if (i == 0)
                        min = max = p;
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Shader properties by name; colour and main texture are the usual named ones.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        /// <summary>The Renderer that owns this material as its own instance, if any.</summary>
        internal object owner;

        /// <summary>A blank material (the host's placeholder; there are no shaders here).</summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public void SetFloat(string property, float value) => _floats[property] = value;
        public float GetFloat(string property) => _floats.TryGetValue(property, out float v) ? v : 0f;
        public void SetColor(string property, Color value) => _colors[property] = value;
        public Color GetColor(string property) => _colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetTexture(string property, Texture value) => _textures[property] = value;
        public Texture GetTexture(string property) => _textures.TryGetValue(property, out Texture t) ? t : null;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A picture cut from a texture; the host gives it its texture as the editor would.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    /// <summary>A particle effect; only whether it plays is kept.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>Plays this system and, with children, those below it.</summary>
        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);
        public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);

        private void SetPlaying(bool playing, bool withChildren)
        {
            if (!withChildren)
                isPlaying = playing;
            else
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    ps.isPlaying = playing;
        }
    }

    /// <summary>Animation state machine; only its parameters are kept and readable.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool b) && b;
    }

    /// <summary>Text drawn in the 3D world.</summary>
    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>A perspective camera looking along its transform's forward.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        private bool _customProjection;
        private Matrix4x4 _projection;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>The perspective from fieldOfView, aspect and the clip planes, unless one was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get => _customProjection ? _projection : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            set
            {
                _projection = value;
                _customProjection = true;
            }
        }

        /// <summary>
        /// The ray from the camera through a viewport point ((0,0) bottom left, (1,1) top right);
        /// the centre gives the forward direction.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 v)
        {
            float tanY = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = transform.forward
                + transform.right * ((v.x * 2f - 1f) * tanY * aspect)
                + transform.up * ((v.y * 2f - 1f) * tanY);
            return new Ray(transform.position, dir.normalized);
        }
    }
}
