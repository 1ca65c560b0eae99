// Stand-in for the ToJ mask package's Mask component (a renderer feature): applying the mask to
// the children is recorded, as there is no renderer here.
using UnityEngine;

namespace ToJ {
    public class Mask : MonoBehaviour {
        public bool appliedToChildren;

        public void ApplyMaskToChildren() { appliedToChildren = true; }
    }
}
