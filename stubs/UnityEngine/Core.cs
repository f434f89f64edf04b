// Stand-in for the Unity engine (UnityEngine): the object model — objects, game objects, components,
// behaviours, scriptable objects, transforms — with Unity's lifecycle, cloning and null semantics.
// Written from the game's calls; the frame loop that drives it is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        /// <summary>
        /// The type name here has no namespace; Unity's form gives the full name, as in Main Camera
        /// (UnityEngine.Camera).
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, position, rotation, true);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, position, rotation, true);

        /// <summary>Destroys the object at the end of the frame, or once <paramref name="t"/> seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Host.ScheduleDestroy(obj, Time.time + t);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in FindObjectsOfType<T>()) return t;
            return null;
        }

        /// <summary>Components on active game objects (enabled or not) and loaded scriptable objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var so in ScriptableObject.live)
                if (so is T t && so) found.Add(t);
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                    if (c is T t && c) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // The new instance is named after its type here; Unity's CreateInstance leaves the
            // name empty.
            so.name = type.Name;
            live.Add(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            live.Remove(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal string scene;

        /// <summary>
        /// Any int is kept here; Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is stored here; Unity throws when a tag that isn't defined in the project is
        /// assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            scene = SceneManagement.SceneManager.sceneBeingBuilt ?? SceneManagement.SceneManager.activeScene;
            all.Add(this);
            var tr = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(tr);
            foreach (var t in componentTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool active, string scene)
        {
            this.name = name;
            this.active = active;
            this.scene = scene;
            all.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) transform = t;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in req.types)
                {
                    if (needed == null) continue;
                    if (needed == typeof(RectTransform) && !(transform is RectTransform)) SwapToRectTransform();
                    else if (GetComponent(needed) == null) AddComponent(needed);
                }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        void SwapToRectTransform()
        {
            var old = transform;
            var rt = new RectTransform();
            components[components.IndexOf(old)] = rt;
            rt.gameObject = this;
            transform = rt;
            rt.CopyFrom(old);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && c) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t && c) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform)
                child.gameObject.Collect(list, includeInactive);
        }

        /// <summary>
        /// No object is skipped for being inactive here; Unity's form without includeInactive only
        /// returns components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            Lifecycle.HierarchyChanged(this, before);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object; the argument may be left out by the method.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // The call reaches behaviours of an inactive object too and is silent when no method
            // matches; Unity sends no message to inactive objects and by default logs an error
            // when nothing receives it.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && c) Messages.Call(c, methodName, value);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform) child.gameObject.DestroyNow();
            if (activeInHierarchy) Lifecycle.Deactivate(this);
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b && b.awoken) Messages.Call(c, "OnDestroy");
                c.destroyed = true;
                Host.StopCoroutinesOf(c);
            }
            if (transform.parent != null) transform.parent.children.Remove(transform);
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public bool CompareTag(string t) => gameObject.tag == t;

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here; Unity refuses it with an error.
            if (destroyed || this is Transform) return;
            if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy && b.awoken) Messages.Call(this, "OnDisable");
            if (this is Behaviour b2 && b2.awoken) Messages.Call(this, "OnDestroy");
            gameObject.components.Remove(this);
            Host.StopCoroutinesOf(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                Messages.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal void SetEnabledRaw(bool value) => isEnabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(routine);

        public void StopAllCoroutines() => Host.StopCoroutinesOf(this);

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Calls Unity's message methods (any access level, parameter optional) by name.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsAbstract) { m = candidate; break; }
            return cache[(type, name)] = m;
        }

        internal static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Host.Report(e.InnerException, target, name);
                return null;
            }
        }
    }

    /// <summary>Awake, OnEnable and OnDisable as objects enter and leave the active hierarchy.</summary>
    internal static class Lifecycle
    {
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "OnEnable");
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                Host.StopCoroutinesOf(c);
                if (c is Behaviour b && b.awoken && b.enabled) Messages.Call(b, "OnDisable");
            }
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal void CopyLocal(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            scale = other.scale;
            if (other is RectTransform r) ((RectTransform)this).sizeDelta = r.sizeDelta;
        }

        internal void AttachRaw(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        internal void CopyFrom(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            scale = other.scale;
            parentTransform = other.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children) c.parentTransform = this;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }

        public Quaternion localRotation { get => localRot; set => localRot = value; }

        public Vector3 localScale { get => scale; set => scale = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 pos = position, lossy = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else gameObject.scene = SceneManagement.SceneManager.activeScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (newParent != null)
                {
                    var ps = newParent.lossyScale;
                    scale = new Vector3(lossy.x / ps.x, lossy.y / ps.y, lossy.z / ps.z);
                }
                else scale = lossy;
            }
            Lifecycle.HierarchyChanged(gameObject, wasActive);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform other) => this == other || (parentTransform != null && parentTransform.IsChildOf(other));

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPos + localRot * Vector3.Scale(scale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRot) * (local - localPos);
            return new Vector3(v.x / scale.x, v.y / scale.y, v.z / scale.z);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
            => position += relativeTo == Space.Self ? rotation * translation : translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
        public RequireComponent(Type type, Type type2, Type type3) { types = new[] { type, type2, type3 }; }
    }
}
