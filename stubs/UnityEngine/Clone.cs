// Stand-in for the Unity engine (UnityEngine): Object.Instantiate's copy of a hierarchy. Serialized
// fields are copied (engine components copy all their state); references into the copied hierarchy
// are pointed at the copy's parts, anything else (assets, other objects) is shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool world)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                ScriptableObject.live.Add(copy);
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
                return copy;
            }
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var root = CloneTree(source, map, parent != null ? parent.root.gameObject.scene : null);
            root.name = source.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            var t = root.transform;
            if (parent != null) t.AttachRaw(parent);
            if (world)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (root.activeInHierarchy) Lifecycle.HierarchyChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, string scene)
        {
            var go = new GameObject(source.name, source.activeSelf, scene ?? SceneManagement.SceneManager.sceneBeingBuilt ?? SceneManagement.SceneManager.activeScene)
            {
                layer = source.layer,
                tag = source.tag
            };
            map[source] = go;
            foreach (var c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                if (c is Transform t) ((Transform)copy).CopyLocal(t);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map, scene).transform.AttachRaw(go.transform);
            return go;
        }

        static bool Serialized(FieldInfo f, bool engine)
        {
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engine) return true;
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object) && type != null; type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(Fields))
                    if (Serialized(f, engine)) f.SetValue(to, Remap(f.GetValue(from), map, engine));
            }
        }

        static object Remap(object value, Dictionary<object, object> map, bool engine)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                // An event's listener on a part of the copied hierarchy calls the copy's part, as a
                // persistent call set in the editor does.
                case Delegate call when call.Target is Object target && map.TryGetValue(target, out var mappedTarget):
                    return Delegate.CreateDelegate(call.GetType(), mappedTarget, call.Method);
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    if (array.GetType().GetElementType().IsPrimitive) return array.Clone();
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map, engine), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map, engine));
                    return newList;
            }
            var type = value.GetType();
            if (engine && (value is IDictionary || type.Name.StartsWith("HashSet"))) return Activator.CreateInstance(type, value);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
            {
                // An instance reached twice maps to one copy here, so shared instances stay shared
                // in the clone; Unity serializes plain Serializable classes by value, so each
                // field would get its own copy.
                if (map.TryGetValue(value, out var done)) return done;
                var copy = Activator.CreateInstance(type, true);
                map[value] = copy;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields))
                        if (Serialized(f, engine)) f.SetValue(copy, Remap(f.GetValue(value), map, engine));
                return copy;
            }
            // An instance of a class without the Serializable attribute is shared with the copy
            // here; Unity does not serialize such fields, so its copy keeps whatever its field
            // initializer gives.
            return value;
        }
    }
}
