// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with run-time listeners.
// A copy made by Instantiate starts with no run-time listeners, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate {
        [NonSerialized] readonly List<TAction> calls = new List<TAction>();

        public void AddListener(TAction call) { calls.Add(call); }
        public void RemoveListener(TAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        protected void ForEach(Action<TAction> invoke) {
            foreach (TAction call in calls.ToArray()) invoke(call);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction> {
        public void Invoke() { ForEach(c => c()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
        public void Invoke(T0 arg0) { ForEach(c => c(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> {
        public void Invoke(T0 arg0, T1 arg1) { ForEach(c => c(arg0, arg1)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { ForEach(c => c(arg0, arg1, arg2)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { ForEach(c => c(arg0, arg1, arg2, arg3)); }
    }
}
