// Stand-in for Unity's 2D physics and grid components. There is no simulation: once a frame, before
// Update, each pair of active box colliders that has just begun to overlap, one of them a trigger,
// gets OnTriggerEnter2D on both objects.
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;

        public BoxCollider2D() { Physics2D.colliders.Add(this); }

        internal bool Overlaps(BoxCollider2D other) {
            Vector3 a = transform.position, b = other.transform.position;
            // Unlike Unity's box, this one ignores the collider offset and the transform's scale
            // and rotation.
            return Mathf.Abs(a.x - b.x) * 2f < size.x + other.size.x && Mathf.Abs(a.y - b.y) * 2f < size.y + other.size.y;
        }
    }

    public class GridLayout : Behaviour { }

    internal static class Physics2D {
        internal static readonly List<BoxCollider2D> colliders = new List<BoxCollider2D>();
        static readonly HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>> touching = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();

        internal static void Step() {
            colliders.RemoveAll(c => !c);
            BoxCollider2D[] all = colliders.FindAll(c => c.isActiveAndEnabled).ToArray();
            HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>> now = new HashSet<KeyValuePair<BoxCollider2D, BoxCollider2D>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++) {
                    if (!(all[i].isTrigger || all[j].isTrigger) || !all[i].Overlaps(all[j])) continue;
                    var pair = new KeyValuePair<BoxCollider2D, BoxCollider2D>(all[i], all[j]);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    // Unity sends this only when one of the objects has a Rigidbody2D, but this
                    // stub needs none.
                    all[i].SendMessage("OnTriggerEnter2D", all[j]);
                    all[j].SendMessage("OnTriggerEnter2D", all[i]);
                }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
