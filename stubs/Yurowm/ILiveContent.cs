// Replacement for the match-3 framework's ILiveContent: content that Content emits from a prefab and
// takes back into its pool when killed. Every live one is listed, so it can be found and counted.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class ILiveContent : MonoBehaviour {
        static readonly List<ILiveContent> all = new List<ILiveContent>();

        static ILiveContent() {
            EngineLoop.onReset += () => all.Clear();
        }

        // The prefab this one was emitted from (itself when it was not emitted).
        [NonSerialized] public ILiveContent original;
        [NonSerialized] public bool isAlive;

        internal void Register(ILiveContent prefab) {
            original = prefab ? prefab : this;
            isAlive = true;
            if (!all.Contains(this)) all.Add(this);
        }

        static IEnumerable<T> Live<T>(Func<T, bool> isSuit, T reference) where T : ILiveContent {
            all.RemoveAll(x => !x);
            ILiveContent origin = reference ? (reference.original ? reference.original : reference) : null;
            foreach (ILiveContent c in all.ToArray()) {
                if (!c.isAlive || !(c is T t)) continue;
                if (origin && c.original != origin) continue;
                if (isSuit != null && !isSuit(t)) continue;
                yield return t;
            }
        }

        public static bool Contains<T>(Func<T, bool> isSuit = null, T reference = null) where T : ILiveContent {
            return Live(isSuit, reference).Any();
        }

        public static List<T> GetAll<T>(Func<T, bool> isSuit = null, T reference = null) where T : ILiveContent {
            return Live(isSuit, reference).ToList();
        }

        public static int Count<T>(Func<T, bool> isSuit = null, T reference = null) where T : ILiveContent {
            return Live(isSuit, reference).Count();
        }

        // What is not a chip goes first, so content that rides on a chip goes while the chip's slot holds it.
        // The pool goes too: a level's pieces, which keep what happened to them, are not reused by the next.
        public static void KillEverything() {
            foreach (ILiveContent c in all.OrderBy(x => x is IChip).ToArray())
                if (c && c.isAlive) c.Kill();
            all.RemoveAll(x => !x || !x.isAlive);
            Content.ClearPool();
        }

        public static T Emit<T>(T prefab) where T : ILiveContent {
            return Content.Emit(prefab);
        }

        public virtual void Initialize() { }

        public virtual void OnKill() { }

        public void Kill() {
            if (!this) return;
            if (!original) {
                // Placed in the scene, not emitted: there is no pool to go back to.
                OnKill();
                Destroy(gameObject);
                return;
            }
            if (!isAlive) return;
            isAlive = false;
            all.Remove(this);
            if (this is IDespawnItem item) item.Despawn();
            OnKill();
            if (this) Content.TakeBack(this);
        }
    }
}
