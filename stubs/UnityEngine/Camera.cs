// Stand-in for UnityEngine.Camera and Screen: a camera's settings as data, and a fixed mapping between
// screen pixels and the world (an orthographic view of orthographicSize half-height around the camera).
namespace UnityEngine {
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public static class Screen {
        /// <summary>
        /// Settable here with a 1080 by 1920 default; in Unity, Screen.width and Screen.height are
        /// read-only and follow the display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public class Camera : Behaviour {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_OcclusionCulling = true;
        [SerializeField] bool m_HDR = true;
        [SerializeField] bool m_AllowMSAA = true;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] float m_Depth;

        // The first enabled camera tagged "MainCamera".
        public static Camera main {
            get {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool useOcclusionCulling { get { return m_OcclusionCulling; } set { m_OcclusionCulling = value; } }
        public bool allowHDR { get { return m_HDR; } set { m_HDR = value; } }
        public bool allowMSAA { get { return m_AllowMSAA; } set { m_AllowMSAA = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        // The size of what the camera draws into: its target texture, or the screen.
        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        // World units per pixel.
        float unitsPerPixel { get { return pixelHeight > 0 ? 2f * m_OrthographicSize / pixelHeight : 0f; } }

        // z of the result is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            // The mapping is orthographic whatever m_Orthographic holds, here and in
            // WorldToScreenPoint, whereas Unity projects a perspective camera through its field of
            // view. With the defaults (1920 pixels high, size 5), 192 pixels make one unit, and
            // pixel (540, 960) lies on the camera's forward axis.
            Vector3 local = new Vector3((position.x - pixelWidth * 0.5f) * unitsPerPixel, (position.y - pixelHeight * 0.5f) * unitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float ppu = unitsPerPixel > 0f ? 1f / unitsPerPixel : 0f;
            return new Vector3(local.x * ppu + pixelWidth * 0.5f, local.y * ppu + pixelHeight * 0.5f, local.z);
        }
    }
}
