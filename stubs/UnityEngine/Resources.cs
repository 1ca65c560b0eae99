// Stand-in for UnityEngine.Resources and TextAsset: assets are the files under the project's Resources/
// folder, named after the file without its extension. Text files load as TextAsset, images as Texture2D
// or Sprite (sized from the image). Art that is asked for and missing is a blank placeholder named after
// the path; a missing text asset or prefab is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        [SerializeField] byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return DecodeText(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }

        static string DecodeText(byte[] b) {
            using (StreamReader r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true)) return r.ReadToEnd();
        }
    }

    public static class Resources {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The Resources folder; by default the one beside Game.csproj, found by walking up from the program's folder.
        public static string root = FindRoot();

        static Resources() { EngineLoop.onReset += loaded.Clear; }

        static string FindRoot() {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "Resources");
            return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T) Load(path, typeof(T)); }

        public static Object Load(string path, Type type) {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (Directory.Exists(dir))
                foreach (string file in Files(dir, false))
                    if (Path.GetFileNameWithoutExtension(file) == name) {
                        Object asset = LoadFile(file, type);
                        if (asset != null) return asset;
                    }
            return Placeholder(path, type);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        // Every asset of the type in the folder and its sub-folders, as Unity does.
        public static Object[] LoadAll(string path, Type type) {
            string dir = Path.Combine(root, path ?? "");
            List<Object> result = new List<Object>();
            if (Directory.Exists(dir))
                foreach (string file in Files(dir, true)) {
                    Object asset = LoadFile(file, type);
                    if (asset != null) result.Add(asset);
                }
            return result.ToArray();
        }

        static IEnumerable<string> Files(string dir, bool recursive) {
            return Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Where(f => !f.EndsWith(".meta") && !Path.GetFileName(f).StartsWith("."))
                .OrderBy(f => f, StringComparer.Ordinal);
        }

        // The file as an asset of the type asked for, or null when it is not one.
        static Object LoadFile(string file, Type type) {
            bool image = imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
            Type made = !image ? typeof(TextAsset) : typeof(Sprite).IsAssignableFrom(type) ? typeof(Sprite) : typeof(Texture2D);
            if (!type.IsAssignableFrom(made)) return null;
            string key = made.Name + ":" + Path.GetFullPath(file);
            Object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;
            byte[] data = File.ReadAllBytes(file);
            if (made == typeof(TextAsset)) asset = new TextAsset(data);
            else {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                texture.name = Path.GetFileNameWithoutExtension(file);
                asset = made == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            loaded[key] = asset;
            return asset;
        }

        static Object Placeholder(string path, Type type) {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(TextAsset).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            string key = type.Name + ":missing:" + path;
            Object asset;
            if (!loaded.TryGetValue(key, out asset)) {
                asset = (Object) Activator.CreateInstance(type, true);
                if (asset is Texture texture) texture.width = texture.height = 100;
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }
    }
}
