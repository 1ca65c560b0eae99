// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with run-time listeners, and the
// persistent calls that Unity's editor wires (a method on an object, with an optional constant
// argument). A copy made by Instantiate keeps the persistent calls, pointed into the copy, and
// starts with no run-time listeners, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public class PersistentCall {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate {
        // The run-time listeners (the framework replacement's Project keeps some past a session).
        [NonSerialized] internal readonly List<TAction> calls = new List<TAction>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddListener(TAction call) { calls.Add(call); }
        public void RemoveListener(TAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        // What Unity's editor does when a handler is wired in the inspector.
        public void AddPersistentListener(Object target, string methodName, object argument = null) {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void ForEach(Action<TAction> invoke, params object[] args) {
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) {
                if (!p.target) continue;
                object[] values = p.argument != null ? new[] { p.argument } : args;
                MethodInfo m = Array.Find(p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                    x => x.Name == p.methodName && x.GetParameters().Length == values.Length);
                try {
                    m.Invoke(p.target, values);
                } catch (TargetInvocationException e) {
                    Debug.LogException(e.InnerException);
                }
            }
            foreach (TAction call in calls.ToArray()) invoke(call);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction> {
        public void Invoke() { ForEach(c => c()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
        public void Invoke(T0 arg0) { ForEach(c => c(arg0), arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> {
        public void Invoke(T0 arg0, T1 arg1) { ForEach(c => c(arg0, arg1), arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { ForEach(c => c(arg0, arg1, arg2), arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { ForEach(c => c(arg0, arg1, arg2, arg3), arg0, arg1, arg2, arg3); }
    }
}
