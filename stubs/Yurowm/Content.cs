// Replacement for the match-3 framework's Content: the scene's list of prefabs (cItems), looked up by
// name or type, and the factory that emits live content from them, reusing killed ones from a pool.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Content : MonoBehaviourAssistant<Content> {
        // The prefabs, each a GameObject outside the scene; its name is the prefab name.
        public List<GameObject> cItems = new List<GameObject>();

        readonly Dictionary<ILiveContent, List<ILiveContent>> pool = new Dictionary<ILiveContent, List<ILiveContent>>();
        Transform poolRoot;

        // Prefabs that the program registers in code, beside the scene's list; kept until the program
        // starts over.
        static readonly List<GameObject> registered = new List<GameObject>();

        static Content() {
            EngineLoop.onReset += () => registered.Clear();
        }

        // Adds prefabs (a GameObject or any of its components), found by their GameObject's name.
        public static void Register(params UnityEngine.Object[] prefabs) {
            foreach (UnityEngine.Object p in prefabs) {
                GameObject go = p is GameObject g ? g : (p as Component)?.gameObject;
                if (go && !registered.Contains(go)) registered.Add(go);
            }
        }

        static IEnumerable<GameObject> Items() {
            Content c = main;
            IEnumerable<GameObject> items = c ? c.cItems.Concat(registered) : registered;
            return items.Where(x => x).Distinct();
        }

        public static T GetPrefab<T>(string name) {
            foreach (GameObject go in Items())
                if (go.name == name) {
                    T t = go.GetComponent<T>();
                    if (t != null) return t;
                }
            return default(T);
        }

        public static T GetPrefab<T>(Func<T, bool> filter = null) {
            foreach (GameObject go in Items()) {
                T t = go.GetComponent<T>();
                if (t != null && (filter == null || filter(t))) return t;
            }
            return default(T);
        }

        public static List<T> GetPrefabList<T>(Func<T, bool> filter = null) {
            List<T> result = new List<T>();
            foreach (GameObject go in Items()) {
                T t = go.GetComponent<T>();
                if (t != null && (filter == null || filter(t))) result.Add(t);
            }
            return result;
        }

        // A new copy of the named prefab (not pooled), as the component T.
        public static T GetItem<T>(string prefabName) where T : Component {
            T prefab = GetPrefab<T>(prefabName);
            if (!prefab) {
                Debug.LogError("Content: no prefab '" + prefabName + "' with " + typeof(T).Name);
                return null;
            }
            return Copy(prefab);
        }

        public static T GetItem<T>() where T : Component {
            T prefab = GetPrefab<T>();
            if (!prefab) {
                Debug.LogError("Content: no prefab with " + typeof(T).Name);
                return null;
            }
            return Copy(prefab);
        }

        static T Copy<T>(T prefab) where T : Component {
            T item = Instantiate(prefab);
            item.name = prefab.name;
            return item;
        }

        public static T Emit<T>() where T : ILiveContent {
            return Emit<T>((T) null);
        }

        // By prefab name. The parameter is an object so that Emit<T>(null) goes to Emit<T>(T reference).
        public static T Emit<T>(object prefabName) where T : ILiveContent {
            string name = prefabName as string;
            T prefab = GetPrefab<T>(name);
            if (!prefab) {
                Debug.LogError("Content: no prefab '" + name + "' with " + typeof(T).Name);
                return null;
            }
            return Emit(prefab);
        }

        // A live copy of reference (or, when null, of the first prefab of type T), taken from the
        // pool when a killed one is there, then initialized.
        public static T Emit<T>(T reference) where T : ILiveContent {
            if (!reference) reference = GetPrefab<T>();
            if (!reference) {
                Debug.LogError("Content: nothing to emit of " + typeof(T).Name);
                return null;
            }
            ILiveContent key = reference.original ? reference.original : reference;
            T item = null;
            Content c = main;
            if (c && c.pool.TryGetValue(key, out List<ILiveContent> list)) {
                list.RemoveAll(x => !x);
                if (list.Count > 0) {
                    item = (T) list[0];
                    list.RemoveAt(0);
                    item.transform.SetParent(null, false);
                    item.transform.localPosition = key.transform.localPosition;
                    item.transform.localRotation = key.transform.localRotation;
                    item.transform.localScale = key.transform.localScale;
                    item.gameObject.SetActive(true);
                }
            }
            if (!item) {
                item = (T) Instantiate(key);
                item.name = key.name;
                if (!item.gameObject.activeSelf) item.gameObject.SetActive(true);
            }
            item.Register(key);
            item.Initialize();
            return item;
        }

        // Empties the pool: what is in it is destroyed, chips first (what rode on them then finds them
        // gone), so that later content is made anew.
        internal static void ClearPool() {
            Content c = main;
            if (!c) return;
            foreach (ILiveContent item in c.pool.Values.SelectMany(list => list).OrderBy(x => !(x is IChip)))
                if (item) Destroy(item.gameObject);
            c.pool.Clear();
        }

        // Where a killed content goes: hidden in the pool, or destroyed when there is no pool.
        internal static void TakeBack(ILiveContent item) {
            Content c = main;
            ILiveContent key = item.original;
            if (!c || !key || key == item) {
                Destroy(item.gameObject);
                return;
            }
            if (!c.poolRoot) {
                c.poolRoot = new GameObject("ContentPool").transform;
                c.poolRoot.SetParent(c.transform, false);
                c.poolRoot.gameObject.SetActive(false);
            }
            item.transform.SetParent(c.poolRoot, false);
            if (!c.pool.TryGetValue(key, out List<ILiveContent> list))
                c.pool[key] = list = new List<ILiveContent>();
            list.Add(item);
        }
    }
}
