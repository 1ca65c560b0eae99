// Stand-in for Unity's 2D rendering types as data holders: what the code reads back is what it set.
// Values live in serialized fields, so Object.Instantiate copies them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Sprite : Object {
        [SerializeField] Texture2D m_Texture = new Texture2D(100, 100);
        [SerializeField] Rect m_Rect = new Rect(0, 0, 100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] float m_PixelsPerUnit = 100f;

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        // In world units, around the pivot.
        public Bounds bounds {
            get {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            s.m_PixelsPerUnit = pixelsPerUnit;
            return s;
        }
    }

    public class Material : Object {
        [Serializable]
        struct FloatValue {
            public string name;
            public float value;
        }

        [Serializable]
        struct OffsetValue {
            public string name;
            public Vector2 value;
        }

        [SerializeField] Texture m_MainTexture;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] List<FloatValue> m_Floats = new List<FloatValue>();
        [SerializeField] List<OffsetValue> m_Offsets = new List<OffsetValue>();

        /// <summary>
        /// Unity's Material cannot be made without a shader. This one has no shader at all and
        /// keeps only the texture, color, floats and offsets set on it.
        /// </summary>
        public Material() { }

        public Material(Material source) {
            name = source.name;
            m_MainTexture = source.m_MainTexture;
            m_Color = source.m_Color;
            m_Floats = new List<FloatValue>(source.m_Floats);
            m_Offsets = new List<OffsetValue>(source.m_Offsets);
        }

        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        public void SetFloat(string name, float value) {
            m_Floats.RemoveAll(f => f.name == name);
            m_Floats.Add(new FloatValue { name = name, value = value });
        }

        public float GetFloat(string name) {
            foreach (FloatValue f in m_Floats)
                if (f.name == name) return f.value;
            return 0f;
        }

        public void SetTextureOffset(string name, Vector2 value) {
            m_Offsets.RemoveAll(o => o.name == name);
            m_Offsets.Add(new OffsetValue { name = name, value = value });
        }

        public Vector2 GetTextureOffset(string name) {
            foreach (OffsetValue o in m_Offsets)
                if (o.name == name) return o.value;
            return Vector2.zero;
        }
    }

    public class Renderer : Component {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material m_Material;
        // Set once this renderer has a material of its own (made by the first read of `material`, or assigned).
        [NonSerialized] bool ownsMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        // As in Unity, reading `material` gives this renderer its own copy of the shared material.
        public Material material {
            get {
                if (m_Material != null && !ownsMaterial) {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return m_Material;
            }
            set {
                m_Material = value;
                ownsMaterial = true;
            }
        }

        public Material sharedMaterial {
            get { return m_Material; }
            set {
                m_Material = value;
                ownsMaterial = false;
            }
        }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer {
        // The material that Unity gives a new SpriteRenderer.
        static readonly Material spritesDefault = new Material { name = "Sprites-Default" };

        public SpriteRenderer() { sharedMaterial = spritesDefault; }

        public Sprite sprite;
        public Color color = Color.white;
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;

        public SpriteMaskInteraction maskInteraction { get { return m_MaskInteraction; } set { m_MaskInteraction = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteMask : Renderer {
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer {
        [SerializeField] float m_Time = 5f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] Color m_EndColor = Color.white;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }

        // Drops the trail's points; a data holder keeps none.
        public void Clear() { }
    }

    // The project's sorting layers: "Default" is 0, and each other name gets the next id when first asked for.
    public struct SortingLayer {
        static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name) {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = names.IndexOf(name);
            // Unity cannot add a sorting layer at run time. Here any new name is appended to one
            // static list, so its id depends on the order in which names are first asked for, and
            // ids are list positions rather than Unity's unique ids.
            if (i < 0) {
                names.Add(name);
                i = names.Count - 1;
            }
            return i;
        }

        public static string IDToName(int id) {
            return id >= 0 && id < names.Count ? names[id] : "<unknown layer>";
        }
    }

    // The project's layers: Unity's built-in ones, and each other name gets the next free user layer (8 on) when first asked for.
    public struct LayerMask {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName) {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(layers, layerName);
            if (i >= 0) return i;
            // Unity gives -1 for any name not set up in the project. Here a new name takes the
            // first empty slot from 8 on, so only a null or empty name, or a name asked for once
            // every user slot is taken, gives -1.
            for (i = 8; i < layers.Length; i++)
                if (layers[i] == "") {
                    layers[i] = layerName;
                    return i;
                }
            return -1;
        }

    }
}
