// Stand-in for Unity's player loop (not a Unity type): the running scene, the messages in Unity's
// order (Awake and OnEnable when an object goes live, Start before its first Update, Update,
// coroutines, tweens, LateUpdate, end-of-frame coroutines, then destruction), one frame at a fixed
// 1/60 s, and OnApplicationQuit at the end. The player and the tests step it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class EngineLoop {
        /// <summary>
        /// Each Step moves time forward by exactly this much, whatever real time passes; in Unity,
        /// deltaTime follows the length of the real frame.
        /// </summary>
        public const float frameTime = 1f / 60f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<GameObject> pendingRoots = new List<GameObject>();
        static readonly List<Behaviour> live = new List<Behaviour>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool building;

        class Invocation {
            public MonoBehaviour target;
            public string method;
            public double time;
            public float repeat;
        }

        // Called once a frame after the coroutines: the tweens run here.
        public static event Action onTweens = delegate { };
        // Called when the program starts over (tests): the replacements drop their state.
        public static event Action onReset = delegate { };

        public static string sceneName { get; private set; }

        // Forgets every object, as when the program starts again.
        public static void Reset() {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in root.transform.Subtree()) {
                    go.destroyed = true;
                    foreach (Component c in go.components) c.destroyed = true;
                }
            roots.Clear();
            pendingRoots.Clear();
            live.Clear();
            startQueue.Clear();
            routines.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            building = false;
            sceneName = null;
            Time.Reset();
            Input.Reset();
            Application.quitRequested = false;
            SceneManagement.SceneManager.Reset();
            onReset();
        }

        public static IEnumerable<GameObject> SceneRoots() { return roots.ToArray(); }

        // Builds a scene: objects made by build go live together once it returns.
        public static void BuildScene(string name, Action build) {
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
            sceneName = name;
            building = true;
            pendingRoots.Clear();
            try {
                build();
            } finally {
                building = false;
            }
            GameObject[] made = pendingRoots.ToArray();
            pendingRoots.Clear();
            foreach (GameObject go in made) {
                go.inScene = true;
                roots.Add(go);
            }
            foreach (GameObject go in made) Refresh(go);
        }

        // Takes an object out of the scene: a prefab, which no message reaches.
        public static void MakePrefab(GameObject go) {
            RemoveRoot(go);
            go.inScene = false;
            Refresh(go);
        }

        internal static void AddRoot(GameObject go) {
            if (roots.Contains(go) || pendingRoots.Contains(go)) return;
            if (building) {
                pendingRoots.Add(go);
                go.inScene = false;
            } else {
                roots.Add(go);
                go.inScene = true;
            }
        }

        internal static void RemoveRoot(GameObject go) {
            roots.Remove(go);
            pendingRoots.Remove(go);
        }

        static bool IsLive(GameObject go) {
            return !go.destroyed && go.transform.root.gameObject.inScene && go.activeInHierarchy;
        }

        // Sends the messages that a change of active state, parent or scene calls for.
        internal static void Refresh(GameObject go) {
            foreach (GameObject g in go.transform.Subtree()) {
                g.live = IsLive(g);
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b) RefreshBehaviour(b);
            }
        }

        internal static void RefreshComponent(Component c) {
            if (c is Behaviour b) {
                c.gameObject.live = IsLive(c.gameObject);
                RefreshBehaviour(b);
            }
        }

        static void RefreshBehaviour(Behaviour b) {
            if (b.destroyed) return;
            if (b.gameObject.live && !b.awoken) {
                b.awoken = true;
                Send(b, "Awake", null);
            }
            bool want = b.gameObject.live && b.enabled && !b.destroyed;
            if (want && !b.enabledLive) {
                b.enabledLive = true;
                live.Add(b);
                if (!b.started) startQueue.Add(b);
                Send(b, "OnEnable", null);
            } else if (!want && b.enabledLive) {
                b.enabledLive = false;
                live.Remove(b);
                Send(b, "OnDisable", null);
            }
            if (!b.gameObject.live && b is MonoBehaviour mb) {
                foreach (Coroutine co in mb.coroutines.ToArray()) co.Stop();
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters) {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod) {
                        found = m;
                        goto done;
                    }
            done:
            methods[key] = found;
            return found;
        }

        internal static object Send(Behaviour b, string message, object arg) {
            if (!(b is MonoBehaviour)) return null;
            MethodInfo m = FindMethod(b.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return null;
            try {
                return m.Invoke(b, arg == null ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public static void Step() {
            Time.Advance(frameTime);
            // Objects made by a Start get their own Start in the same frame.
            Behaviour next;
            while ((next = startQueue.Find(b => b.enabledLive && !b.started)) != null) {
                next.started = true;
                startQueue.Remove(next);
                if (Send(next, "Start", null) is IEnumerator routine) ((MonoBehaviour) next).StartCoroutine(routine);
            }
            startQueue.RemoveAll(b => b.started || b.destroyed);
            // Physics advances once per Step, after Start and before Update; Unity steps physics
            // on its fixed timestep, which can run zero or several times in one frame.
            Physics2D.Step();
            foreach (Behaviour b in live.ToArray())
                if (b.enabledLive && b.started) Send(b, "Update", null);
            RunInvokes();
            RunRoutines(false);
            onTweens();
            foreach (Behaviour b in live.ToArray())
                if (b.enabledLive && b.started) Send(b, "LateUpdate", null);
            RunRoutines(true);
            SceneManagement.SceneManager.Progress();
            foreach (KeyValuePair<Object, double> d in destroyQueue.ToArray())
                if (Time.timeAsDouble + 1e-6 >= d.Value) {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            Input.EndFrame();
        }

        // The program ends: each live behaviour hears OnApplicationQuit.
        public static void Quit() {
            foreach (Behaviour b in live.ToArray()) Send(b, "OnApplicationQuit", null);
        }

        public static void Run(float seconds) {
            int frames = (int) Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames && !Application.quitRequested; i++) Step();
        }

        internal static void ScheduleDestroy(Object obj, float t) {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                List<GameObject> all = new List<GameObject>(go.transform.Subtree());
                foreach (GameObject g in all) {
                    g.live = false;
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b) RefreshBehaviour(b);
                }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.awoken) Send(b, "OnDestroy", null);
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                RemoveRoot(go);
                foreach (GameObject g in all) {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            } else if (obj is Component c) {
                // A Transform is left in place without any message, whereas Unity logs an error
                // when asked to destroy one.
                if (c is Transform) return;
                if (c is Behaviour b) {
                    b.destroyed = true;
                    if (b.enabledLive) {
                        b.enabledLive = false;
                        live.Remove(b);
                        Send(b, "OnDisable", null);
                    }
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (b.awoken) Send(b, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            } else {
                obj.destroyed = true;
            }
        }

        // Coroutines

        internal static void StartRoutine(Coroutine c) {
            routines.Add(c);
            Advance(c);
        }

        static void Advance(Coroutine c) {
            while (!c.done) {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.done) return;
                if (!moved) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) {
                        c.Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = y;
                c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.readyTime = Time.timeAsDouble + w.seconds;
                if (y is WaitForSecondsRealtime r) c.readyTime = Time.realtimeSinceStartupAsDouble + r.waitTime;
                return;
            }
        }

        static bool IsReady(Coroutine c, bool endOfFrame) {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount < c.readyFrame) return false;
            if (w is WaitForSeconds) return Time.timeAsDouble + 1e-6 >= c.readyTime;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartupAsDouble + 1e-6 >= c.readyTime;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return true;
        }

        static void RunRoutines(bool endOfFrame) {
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && IsReady(c, endOfFrame)) Advance(c);
            routines.RemoveAll(c => c.done);
        }

        // Invoke

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float time, float repeat) {
            invokes.Add(new Invocation { target = target, method = method, time = Time.timeAsDouble + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method) {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method) {
            return invokes.Exists(i => i.target == target && i.method == method);
        }

        static void RunInvokes() {
            foreach (Invocation i in invokes.ToArray()) {
                if (Time.timeAsDouble + 1e-6 < i.time) continue;
                if (i.repeat > 0f) i.time += i.repeat;
                else invokes.Remove(i);
                // A method the target lacks is skipped silently, since Send finds nothing to call;
                // Unity logs an error for a method it cannot invoke.
                if (i.target) Send(i.target, i.method, null);
                else invokes.Remove(i);
            }
        }
    }
}
