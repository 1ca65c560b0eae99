// Stand-in for UnityEngine.GameObject: its components, active state, tag and layer. A new object
// goes into the running scene (or into the scene being built); the player's prefabs stay outside
// any scene until Instantiate puts a copy into one.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool inScene;
        internal bool live;
        Transform transformValue;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform), true) {
            EngineLoop.AddRoot(this);
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), true) {
            EngineLoop.AddRoot(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool detached) {
            this.name = name;
            transformValue = (Transform) Activator.CreateInstance(transformType, true);
            Attach(transformValue);
        }

        internal Component Attach(Component c) {
            c.gameObjectValue = this;
            components.Add(c);
            return c;
        }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy {
            get {
                for (Transform t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            EngineLoop.Refresh(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            if (typeof(RectTransform) == type && !(transformValue is RectTransform)) {
                RectTransform rect = new RectTransform();
                rect.CopyFrom(transformValue);
                components[components.IndexOf(transformValue)] = rect;
                rect.gameObjectValue = this;
                transformValue = rect;
                return rect;
            }
            Component c = (Component) Activator.CreateInstance(type, true);
            Attach(c);
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                RequireComponent r = (RequireComponent) a;
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            EngineLoop.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) {
            foreach (T t in GetComponentsInChildren<T>(includeInactive)) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> list = new List<T>();
            foreach (GameObject go in transformValue.Subtree()) {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Inactive objects on the way up are searched too and can supply the result here, while
        /// Unity's GetComponentInParent without includeInactive skips components on inactive
        /// objects.
        /// </summary>
        public T GetComponentInParent<T>() {
            for (Transform t = transformValue; t != null; t = t.parent) {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// A name containing "/" is only ever matched against a single object's whole name here,
        /// while Unity reads it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) {
            foreach (GameObject root in EngineLoop.SceneRoots())
                foreach (GameObject go in root.transform.Subtree())
                    if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

    }
}
