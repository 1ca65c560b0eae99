// Builds scene objects in code, as a scene file would hold them: a component on a new object, its
// fields set by name (private [SerializeField] ones too), and each unset field of a Component or
// GameObject type filled with a new child object named after the field.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player {
    public static class Builder {
        const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // fieldsAndValues: name, value, name, value...; set before the unset fields are filled (a
        // field given as null stays unset).
        public static T Make<T>(Transform parent, string name, params object[] fieldsAndValues) where T : Component {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>();
            List<string> given = new List<string>();
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2) {
                Set(component, (string) fieldsAndValues[i], fieldsAndValues[i + 1]);
                given.Add((string) fieldsAndValues[i]);
            }
            Fill(component, given, 0);
            return component;
        }

        // A prefab: an object outside any scene, which Content or a manager copies into one.
        public static T Prefab<T>(string name, params object[] fieldsAndValues) where T : Component {
            T component = Make<T>(null, name, fieldsAndValues);
            EngineLoop.MakePrefab(component.gameObject);
            return component;
        }

        public static void Set(object target, string field, object value) {
            FieldInfo f = Field(target.GetType(), field) ?? throw new ArgumentException(target.GetType().Name + " has no field " + field);
            f.SetValue(target, value);
        }

        public static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

        static FieldInfo Field(Type type, string name) {
            for (Type t = type; t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, fieldFlags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        // Engine and package components keep their own fields.
        static bool IsEngineType(Type t) {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns == "TMPro";
        }

        static void Fill(Component component, List<string> given, int depth) {
            if (depth > 3) return;
            for (Type t = component.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(fieldFlags | BindingFlags.DeclaredOnly)) {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || given.Contains(f.Name)) continue;
                    Type type = f.FieldType;
                    bool isObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
                    if (!isObject || type.IsAbstract || f.GetValue(component) as UnityEngine.Object != null) continue;
                    GameObject child = new GameObject(f.Name, typeof(RectTransform));
                    child.transform.SetParent(component.transform, false);
                    if (type == typeof(GameObject)) f.SetValue(component, child);
                    else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(component, child.transform);
                    else {
                        Component added = child.AddComponent(type);
                        f.SetValue(component, added);
                        Fill(added, new List<string>(), depth + 1);
                    }
                }
        }
    }
}
