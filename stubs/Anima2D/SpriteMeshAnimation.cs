// Stand-in for Anima2D's SpriteMeshAnimation: the frame shown of a sprite mesh's frames, a data holder here.
using UnityEngine;

namespace Anima2D {
    public class SpriteMeshAnimation : MonoBehaviour {
        public int frame;
    }
}
