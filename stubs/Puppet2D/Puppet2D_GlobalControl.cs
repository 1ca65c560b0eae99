// Stand-in for Puppet2D's GlobalControl: the root of a puppet rig, a data holder here (flip mirrors it).
using UnityEngine;

namespace Puppet2D {
    public class Puppet2D_GlobalControl : MonoBehaviour {
        public bool flip;
    }
}
