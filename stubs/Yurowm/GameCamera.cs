// Replacement for the match-3 framework's GameCamera: the camera of the board. It frames the field
// when it is shown, telling the listeners when the move starts and ends and how far it went.
using System;
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public class GameCamera : MonoBehaviour {
        static GameCamera instance;
        public static GameCamera main {
            get {
                if (!instance) instance = FindObjectOfType<GameCamera>(true);
                return instance;
            }
        }

        static Camera _camera;
        public static Camera camera {
            get {
                if (!_camera && main) _camera = main.GetComponent<Camera>();
                return _camera;
            }
        }

        public static Transform mTrans { get { return main ? main.transform : null; } }

        public event Action<bool> OnShowFieldRoutine = delegate { };
        public event Action<bool> OnHideFieldRoutine = delegate { };
        public event Action<float> OnMoveDeltaPercent = delegate { };

        public float moveTime = 0.5f;
        public float fieldMargin = 1f;

        void Awake() {
            instance = this;
            _camera = GetComponent<Camera>();
        }

        // The upper-left and lower-right corners of what the camera sees, in world space (the deep
        // mask takes the visible height as the first one's y less the second one's).
        public static void GetCorner(out Vector3 topLeft, out Vector3 bottomRight) {
            Camera cam = camera;
            if (!cam) {
                topLeft = new Vector3(-5, 5, 0);
                bottomRight = new Vector3(5, -5, 0);
                return;
            }
            topLeft = cam.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
            bottomRight = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            topLeft.z = bottomRight.z = 0;
        }

        public void ShowField(Vector3 center, float size) {
            StopAllCoroutines();
            StartCoroutine(Move(center, size, true));
        }

        IEnumerator Move(Vector3 target, float size, bool show) {
            if (show) OnShowFieldRoutine(true);
            else OnHideFieldRoutine(true);
            Vector3 start = transform.position;
            target.z = start.z;
            float startSize = camera ? camera.orthographicSize : size;
            float span = Mathf.Max(0.0001f, (target - start).magnitude);
            float t = 0f;
            while (t < 1f) {
                t = moveTime > 0f ? Mathf.Min(1f, t + Time.deltaTime / moveTime) : 1f;
                Vector3 next = Vector3.Lerp(start, target, t);
                float delta = (next - transform.position).magnitude / span;
                transform.position = next;
                if (camera) camera.orthographicSize = Mathf.Lerp(startSize, size, t);
                OnMoveDeltaPercent(delta);
                if (t < 1f) yield return null;
            }
            if (show) OnShowFieldRoutine(false);
            else OnHideFieldRoutine(false);
        }
    }
}
