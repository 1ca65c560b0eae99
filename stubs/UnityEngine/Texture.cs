// Stand-in for Unity's textures as data holders: a size, and a format for Texture2D.
namespace UnityEngine {
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;

        Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored: this stub keeps no mip levels, while Unity allocates them when it
        /// is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
            this.width = width;
            this.height = height;
            m_Format = textureFormat;
        }

        public TextureFormat format { get { return m_Format; } }

        // Takes the size of a PNG or JPEG image; the pixels themselves are not kept.
        public bool LoadImage(byte[] data) {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            width = w;
            height = h;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h) {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF) {
                    int marker = d[i + 1], length = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class RenderTexture : Texture {
        [SerializeField] int m_Depth;

        RenderTexture() { }

        public RenderTexture(int width, int height, int depth) {
            this.width = width;
            this.height = height;
            m_Depth = depth;
        }

        public int depth { get { return m_Depth; } set { m_Depth = value; } }
    }
}
