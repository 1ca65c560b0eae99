// Replacement for the match-3 framework's SlotRenderer: draws a tile under each of a set of board
// positions, at a sorting order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class SlotRenderer : ILiveContent {
        [Serializable]
        public class Sorting {
            public int layerID;
            public int order;
        }

        public Sorting sorting = new Sorting();
        public Sprite tile;
        public Color color = Color.white;

        public List<int2> positions = new List<int2>();
        readonly List<SpriteRenderer> tiles = new List<SpriteRenderer>();

        public void Rebuild(List<int2> positions) {
            Clear();
            this.positions = new List<int2>(positions);
            foreach (int2 p in this.positions) {
                GameObject go = new GameObject("Tile " + p);
                go.transform.SetParent(transform, false);
                go.transform.position = FieldAssistant.main ? FieldAssistant.main.GetPosition(p) : new Vector3(p.x, p.y, 0);
                SpriteRenderer r = go.AddComponent<SpriteRenderer>();
                r.sprite = tile;
                r.color = color;
                r.sortingLayerID = sorting.layerID;
                r.sortingOrder = sorting.order;
                tiles.Add(r);
            }
        }

        void Clear() {
            foreach (SpriteRenderer r in tiles)
                if (r) Destroy(r.gameObject);
            tiles.Clear();
        }

        public override void OnKill() {
            Clear();
            positions.Clear();
        }
    }
}
