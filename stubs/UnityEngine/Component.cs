// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component lookups, the enabled
// flag, coroutines and Invoke. The messages themselves (Awake, OnEnable, Start, Update...) are sent
// by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }

        public Transform transform { get { return gameObjectValue?.transform; } }

        public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }

        public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

        public bool CompareTag(string tag) { return gameObjectValue.tag == tag; }

        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }

        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value) {
            // The message reaches every MonoBehaviour on the object even when the object is
            // inactive, and a missing method passes unnoticed. Unity sends no messages to inactive
            // objects and by default logs an error when nothing receives one.
            foreach (Component c in gameObjectValue.components.ToArray())
                if (c is MonoBehaviour mb) EngineLoop.Send(mb, methodName, value);
        }
    }

    public class Behaviour : Component {
        bool enabledValue = true;
        internal bool awoken, enabledLive, started;

        public bool enabled {
            get { return enabledValue; }
            set {
                if (enabledValue == value) return;
                enabledValue = value;
                EngineLoop.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledLive; } }
    }

    public class MonoBehaviour : Behaviour {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.live) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            EngineLoop.StartRoutine(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            return StartCoroutine((IEnumerator) m.Invoke(this, value == null ? null : new[] { value }));
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine) {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Runs(routine)) c.Stop();
        }

        public void StopCoroutine(string methodName) {
            // The name is read from the iterator's type, so coroutines started from an IEnumerator
            // stop too; in Unity the string form stops only those started by name.
            foreach (Coroutine c in coroutines.ToArray())
                if (c.methodName == methodName) c.Stop();
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) { EngineLoop.ScheduleInvoke(this, methodName, time, -1f); }

        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }
}
