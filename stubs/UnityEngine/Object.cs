// Stand-in for UnityEngine.Object: names, Instantiate (a deep copy of a whole hierarchy whose
// inner references point into the copy), Destroy at the end of the frame, and Unity's null checks
// (a destroyed object compares equal to null and is false).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Two distinct destroyed objects are both treated as null, so they compare equal here.
        /// Unity compares their instance IDs, so there they stay unequal.
        /// </summary>
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }

        public override int GetHashCode() { return instanceId; }

        public static T Instantiate<T>(T original) where T : Object { return (T) CloneInto(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T) CloneInto(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            return (T) CloneInto(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            T clone = (T) CloneInto(original, parent, false);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null) {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original) { return CloneInto(original, null, false); }

        public static Object Instantiate(Object original, Transform parent) { return CloneInto(original, parent, false); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object {
            foreach (T o in FindObjectsOfType<T>(includeInactive)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object {
            List<T> result = new List<T>();
            foreach (GameObject root in EngineLoop.SceneRoots())
                foreach (GameObject go in root.transform.Subtree()) {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (go is T tg) result.Add(tg);
                    foreach (Component c in go.components)
                        if (c is T tc && (includeInactive || !(c is Behaviour b) || b.enabled)) result.Add(tc);
                }
            return result.ToArray();
        }

        // Instantiate: copies the hierarchy first, then the serialized fields, then places the copy.
        static Object CloneInto(Object original, Transform parent, bool worldPositionStays) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is GameObject g ? g : (original as Component)?.gameObject;
            if (sourceGo == null) {
                Object copy = (Object) Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> pairs = new List<Component>();
            GameObject cloneGo = CloneHierarchy(sourceGo, map, pairs);
            foreach (Component source in pairs) CopyFields(source, map[source], map, 0);
            cloneGo.name = sourceGo.name + "(Clone)";
            if (parent != null) cloneGo.transform.SetParent(parent, worldPositionStays);
            else EngineLoop.AddRoot(cloneGo);
            EngineLoop.Refresh(cloneGo);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<Component> pairs) {
            GameObject go = new GameObject(source.name, source.transform.GetType(), true);
            map[source] = go;
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            foreach (Component c in source.components) {
                Component copy = c is Transform ? go.transform : go.Attach((Component) Activator.CreateInstance(c.GetType(), true));
                map[c] = copy;
                pairs.Add(c);
            }
            foreach (Transform child in source.transform.children) {
                GameObject childCopy = CloneHierarchy(child.gameObject, map, pairs);
                childCopy.transform.AttachTo(go.transform);
            }
            return go;
        }

        internal static bool IsSerialized(FieldInfo f) {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth) {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!IsSerialized(f)) continue;
                    if (TryCopyValue(f.GetValue(source), f.FieldType, map, depth, out object value)) f.SetValue(target, value);
                }
        }

        static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out object result) {
            result = value;
            if (value == null) return true;
            if (value is Object o) {
                if (map.TryGetValue(o, out Object inner)) result = inner;
                return true;
            }
            Type type = value.GetType();
            // A struct is kept whole as boxed, even without [Serializable]. Its non-serialized
            // fields come along, and an Object reference inside it still points into the original
            // hierarchy. Unity copies only a serializable struct's serialized fields and points
            // such references into the copy.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return true;
            if (depth > 10) return false;
            if (value is Array array) {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1, out object item)) copy.SetValue(item, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList) Activator.CreateInstance(type);
                Type itemType = type.GetGenericArguments()[0];
                foreach (object item in (IList) value)
                    copy.Add(TryCopyValue(item, itemType, map, depth + 1, out object c) ? c : null);
                result = copy;
                return true;
            }
            bool systemType = type.Namespace != null && type.Namespace.StartsWith("System");
            if (type.IsDefined(typeof(SerializableAttribute), false) && !systemType) {
                // Unity makes a serialized class that has no parameterless constructor without one.
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
