// Stand-in for Anima2D's SpriteMeshInstance: the renderer of a skinned sprite mesh, a data holder here.
using UnityEngine;

namespace Anima2D {
    public class SpriteMeshInstance : MonoBehaviour {
        public Color color = Color.white;
        public int sortingLayerID;
        public int sortingOrder;
    }
}
