// Stand-in for the ThunderAndLightning package's bolt: it is not drawn; while enabled it records the
// bolt it is asked to draw, from itself to its destination, in the log.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning {
    public class LightningBoltPrefabScript : MonoBehaviour {
        public GameObject Destination;

        void OnEnable() {
            if (Destination) Debug.Log("Lightning bolt: " + name + " -> " + Destination.name);
        }
    }
}
