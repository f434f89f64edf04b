// Stand-in for the Unity engine (UnityEngine): plain physics — rigidbodies moved by velocity, forces,
// gravity and drag, resting on solid colliders below them, collider world bounds, raycasts against
// those bounds, and trigger / collision messages from bounds overlaps.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag = 0f, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;

        // Accumulated until the next step: acceleration (per second) and instant velocity changes.
        internal Vector3 accel, deltaV, angAccel, deltaW;
        // The bottom of its solid colliders after its last step down; NaN after any other step.
        internal float bottom = float.NaN;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }

        /// <summary>Torque in world space; the body turns as a box of its collider bounds would.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            float inertia = Inertia();
            switch (mode)
            {
                case ForceMode.Force: angAccel += torque / inertia; break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: deltaW += torque / inertia; break;
                default: deltaW += torque; break;
            }
        }

        /// <summary>Torque in the body's local space.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            AddTorque(transform.rotation * torque, mode);

        /// <summary>Scalar moment of inertia of a uniform box filling the body's solid bounds (unit cube if none).</summary>
        private float Inertia()
        {
            Vector3 s = Vector3.one;
            if (Physics.SolidBounds(this, Object.FindObjectsOfType<Collider>(), out Bounds b)) s = b.size;
            return Mathf.Max(mass * s.sqrMagnitude / 18f, 1e-4f);
        }
    }

    /// <summary>Pushes its object's Rigidbody with <see cref="force"/> every physics step.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        // The top of its world bounds at the end of the last physics step.
        internal float top = float.NaN;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>Axis-aligned world bounds.</summary>
        public Bounds bounds => Physics.ToWorld(LocalBounds(), transform.localToWorldMatrix);

        internal abstract Bounds LocalBounds();
    }

    public class BoxCollider : Collider
    {
        private Vector3 _center, _size;
        private bool _fitted;

        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public Vector3 size { get { Fit(); return _size; } set { Fit(); _size = value; } }

        /// <summary>A new box fits the object's mesh when it has one, else it is a unit cube.</summary>
        private void Fit()
        {
            if (_fitted) return;
            _fitted = true;
            MeshFilter mf = gameObject ? gameObject.GetComponent<MeshFilter>() : null;
            Mesh m = mf ? mf.sharedMesh : null;
            if (m) { _center = m.bounds.center; _size = m.bounds.size; }
            else { _center = Vector3.zero; _size = Vector3.one; }
        }

        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        /// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;

        internal override Bounds LocalBounds()
        {
            Vector3 s = Vector3.one * (radius * 2f);
            s[direction] = Mathf.Max(height, radius * 2f);
            return new Bounds(center, s);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBounds()
        {
            Mesh m = sharedMesh;
            if (!m)
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                m = mf ? mf.sharedMesh : null;
            }
            return m ? m.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    /// <summary>What OnCollisionEnter receives: the other side of the contact.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                if (!collider) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb ? rb.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Collider pairs overlapping after the last step, with whether they are a trigger pair.
        private static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

        /// <summary>Nearest enabled collider on an active object, on a layer in the mask, whose world bounds the
        /// ray enters within maxDistance. A collider whose bounds hold the origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > maxDistance) continue;
                if (found && d >= hitInfo.distance) continue;
                found = true;
                Vector3 p = ray.GetPoint(d);
                hitInfo = new RaycastHit { point = p, distance = d, collider = c, normal = FaceNormal(b, p, ray.direction) };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>One physics step: moves every non-kinematic body, then sends trigger and collision messages.</summary>
        public static void Simulate(float step)
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!rb) continue;
                if (rb.isKinematic)
                {
                    rb.accel = rb.deltaV = rb.angAccel = rb.deltaW = Vector3.zero;
                    continue;
                }
                Move(rb, colliders, step);
            }
            Contacts(colliders);
        }

        private static void Move(Rigidbody rb, Collider[] colliders, float step)
        {
            Vector3 accel = rb.accel;
            if (rb.useGravity) accel += gravity;
            foreach (ConstantForce cf in rb.GetComponents<ConstantForce>())
                if (cf && cf.enabled) accel += cf.force / rb.mass;
            rb.velocity = (rb.velocity + rb.deltaV + accel * step) / (1f + rb.drag * step);
            rb.angularVelocity = Vector3.ClampMagnitude((rb.angularVelocity + rb.deltaW + rb.angAccel * step) / (1f + rb.angularDrag * step), rb.maxAngularVelocity);
            rb.accel = rb.deltaV = rb.angAccel = rb.deltaW = Vector3.zero;

            Transform t = rb.transform;
            Vector3 delta = rb.velocity * step;
            // The only collision response: a body moving down stops on top of a solid collider under it.
            // One that was on or above the collider after the last step and has now sunk into it by up to
            // a quarter of its height (a deck rising under it, or its parent carrying it in) is put back
            // on top of it.
            float bottom = rb.bottom;
            rb.bottom = float.NaN;
            if (delta.y < 0f && SolidBounds(rb, colliders, out Bounds before))
            {
                Vector3 lo = before.min + delta, hi = before.max + delta;
                float sunk = before.size.y * 0.25f;
                float top = float.NegativeInfinity;
                foreach (Collider c in colliders)
                {
                    if (!c || !c.enabled || c.isTrigger || c.attachedRigidbody == rb) continue;
                    Bounds o = c.bounds;
                    Vector3 omin = o.min, omax = o.max;
                    if (lo.x < omax.x && hi.x > omin.x && lo.z < omax.z && hi.z > omin.z
                        && (before.min.y >= omax.y - 1e-3f || (bottom >= c.top - 1e-3f && before.min.y >= omax.y - sunk))
                        && lo.y < omax.y && omax.y > top)
                        top = omax.y;
                }
                if (top > float.NegativeInfinity)
                {
                    delta.y = top - before.min.y;
                    rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
                }
                rb.bottom = before.min.y + delta.y;
            }
            t.position += delta;
            float w = rb.angularVelocity.magnitude;
            if (w > 0f) t.rotation = Quaternion.AngleAxis(w * step * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
        }

        /// <summary>World bounds of the enabled solid colliders that belong to the body.</summary>
        internal static bool SolidBounds(Rigidbody rb, Collider[] colliders, out Bounds bounds)
        {
            bounds = default;
            bool any = false;
            foreach (Collider c in colliders)
            {
                if (!c || !c.enabled || c.isTrigger || c.attachedRigidbody != rb) continue;
                if (any) bounds.Encapsulate(c.bounds);
                else { bounds = c.bounds; any = true; }
            }
            return any;
        }

        /// <summary>Enter / Stay / Exit for every pair of overlapping colliders where one has a body.
        /// Pairs whose collider is destroyed, disabled or inactive end without an Exit.</summary>
        private static void Contacts(Collider[] colliders)
        {
            var live = new List<Collider>();
            var bounds = new List<Bounds>();
            foreach (Collider c in colliders)
                if (c && c.enabled)
                {
                    live.Add(c);
                    bounds.Add(c.bounds);
                    c.top = bounds[^1].max.y;
                }
            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if ((!ra && !rbb) || (ra && ra == rbb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Two solid colliders touch only when one of them moves by physics.
                    if (!trigger && !((ra && !ra.isKinematic) || (rbb && !rbb.isKinematic))) continue;
                    if (bounds[i].Intersects(bounds[j])) now[new Pair(a, b)] = trigger;
                }

            var events = new List<(Pair pair, bool trigger, string phase)>();
            foreach (var kv in now)
                events.Add((kv.Key, kv.Value, touching.TryGetValue(kv.Key, out bool was) && was == kv.Value ? "Stay" : "Enter"));
            foreach (var kv in touching)
            {
                Pair p = kv.Key;
                if (now.ContainsKey(p) || !Alive(p.a) || !Alive(p.b)) continue;
                Rigidbody ra = p.a.attachedRigidbody, rbb = p.b.attachedRigidbody;
                if ((ra || rbb) && !(ra && ra == rbb)) events.Add((p, kv.Value, "Exit"));
            }
            touching = now;

            foreach (var (pair, trigger, phase) in events)
            {
                if (trigger)
                {
                    Send(pair.a, "OnTrigger" + phase, pair.b);
                    Send(pair.b, "OnTrigger" + phase, pair.a);
                }
                else
                {
                    Send(pair.a, "OnCollision" + phase, new Collision { collider = pair.b });
                    Send(pair.b, "OnCollision" + phase, new Collision { collider = pair.a });
                }
            }
        }

        private static bool Alive(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>Sends to the collider's object and, when it differs, to its body's object.</summary>
        private static void Send(Collider self, string message, object arg)
        {
            if (!self) return;
            GameObject go = self.gameObject;
            go.SendMessage(message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb && rb.gameObject != go) rb.gameObject.SendMessage(message, arg);
        }

        /// <summary>The axis-aligned bounds of a local box under a matrix.</summary>
        internal static Bounds ToWorld(Bounds local, Matrix4x4 m)
        {
            Vector3 e = local.extents, we = Vector3.zero;
            for (int i = 0; i < 3; i++)
                we[i] = Mathf.Abs(m[i, 0]) * e.x + Mathf.Abs(m[i, 1]) * e.y + Mathf.Abs(m[i, 2]) * e.z;
            return new Bounds(m.MultiplyPoint3x4(local.center), we * 2f);
        }

        /// <summary>Outward normal of the bounds face nearest to a point on it (a flat axis faces the ray).</summary>
        private static Vector3 FaceNormal(Bounds b, Vector3 p, Vector3 dir)
        {
            Vector3 d = p - b.center, n = Vector3.zero;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float r = b.extents[i] > 1e-6f ? Mathf.Abs(d[i]) / b.extents[i] : float.MaxValue;
                if (r > best) { best = r; axis = i; }
            }
            n[axis] = Mathf.Abs(d[axis]) > 1e-6f ? Mathf.Sign(d[axis]) : -Mathf.Sign(dir[axis]);
            return n;
        }

        /// <summary>An unordered pair of colliders compared by reference.</summary>
        private readonly struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }
}
