// A plain stand-in for the Unity engine, not the engine: Resources read from a folder of files, and the asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
        public byte[] bytes => m_Bytes;
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
    }

    public class Texture : Object
    {
        internal int m_Width = 1, m_Height = 1;
        public int width => m_Width;
        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored and no depth is stored, unlike Unity's RenderTexture,
        /// which keeps it as its depth property.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        /// <summary>
        /// Release and DiscardContents do nothing here, as this texture holds no pixel data,
        /// whereas Unity's versions free or discard its contents on the GPU.
        /// </summary>
        public void Release() { }
        public void DiscardContents() { }
    }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Material() { }
        /// <summary>
        /// Internal here, while Unity's Material(Material) constructor is public.
        /// </summary>
        internal Material(Material source) { name = source.name; renderQueue = source.renderQueue; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => m_Props["_MainTex"] = value; }
        public Vector2 mainTextureOffset { get => Get("_MainTex_offset", Vector2.zero); set => m_Props["_MainTex_offset"] = value; }
        public Vector2 mainTextureScale { get => Get("_MainTex_scale", Vector2.one); set => m_Props["_MainTex_scale"] = value; }
        T Get<T>(string key, T def) => m_Props.TryGetValue(key, out object v) && v is T t ? t : def;
        public void SetColor(string n, Color c) => m_Props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
    }

    /// <summary>
    /// Resources.Load(path) reads &lt;Root&gt;/&lt;path&gt;.&lt;ext&gt;: .txt .xml .bytes .json .csv give a TextAsset,
    /// .png .jpg .jpeg a Texture2D (size from a PNG header, else 1x1), .wav .ogg .mp3 an AudioClip, .ttf .otf a Font,
    /// .prefab a blank GameObject named after the file (an asset, in no scene); nothing found gives null.
    /// </summary>
    public static class Resources
    {
        static string s_Root;
        static readonly string[] TextExt = { ".txt", ".xml", ".bytes", ".json", ".csv" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3" };
        static readonly string[] FontExt = { ".ttf", ".otf" };

        /// <summary>The resource folder (settable). Default: environment variable UNITY_RESOURCES, else the first
        /// src/Resources folder found walking up from the current directory and from AppContext.BaseDirectory.</summary>
        public static string Root
        {
            get
            {
                if (s_Root == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                    s_Root = !string.IsNullOrEmpty(env) ? env : (WalkUp(Directory.GetCurrentDirectory()) ?? WalkUp(AppContext.BaseDirectory));
                }
                return s_Root;
            }
            set => s_Root = value;
        }
        static string WalkUp(string start)
        {
            for (DirectoryInfo d = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        static bool Fits(Type type, string ext)
        {
            ext = ext.ToLowerInvariant();
            if (TextExt.Contains(ext)) return type.IsAssignableFrom(typeof(TextAsset));
            if (ImageExt.Contains(ext)) return type.IsAssignableFrom(typeof(Texture2D));
            if (AudioExt.Contains(ext)) return type.IsAssignableFrom(typeof(AudioClip));
            if (FontExt.Contains(ext)) return type.IsAssignableFrom(typeof(Font));
            if (ext == ".prefab") return type.IsAssignableFrom(typeof(GameObject));
            return false;
        }

        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            byte[] data;
            try { data = File.ReadAllBytes(file); } catch (Exception) { return null; }
            if (TextExt.Contains(ext)) return new TextAsset(name, data);
            if (ImageExt.Contains(ext)) { PngSize(data, out int w, out int h); return new Texture2D(w, h) { name = name }; }
            // Only WAV lengths are read from the data; .ogg and .mp3 clips always get a length of
            // one second, unlike Unity, which takes the real length from the decoded audio.
            if (AudioExt.Contains(ext)) return new AudioClip { name = name, length = ext == ".wav" ? WavLength(data) : 1f };
            if (FontExt.Contains(ext)) return new Font(name);
            if (ext == ".prefab") { GameObject prefab = new GameObject(name); GameObject.s_All.Remove(prefab); return prefab; }
            return null;
        }

        /// <summary>The folder at that relative path, its names matched without regard to case like the engine's.</summary>
        static string FindDir(string rel)
        {
            string dir = Root;
            if (dir == null || !Directory.Exists(dir)) return null;
            foreach (string part in rel.Replace('\\', '/').Split('/'))
            {
                if (part.Length == 0) continue;
                string exact = Path.Combine(dir, part);
                dir = Directory.Exists(exact) ? exact
                    : Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return dir;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            int slash = path.Replace('\\', '/').LastIndexOf('/');
            string dir = FindDir(slash < 0 ? "" : path.Substring(0, slash)), baseName = path.Substring(slash + 1);
            if (dir == null) return null;
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase) && Fits(systemTypeInstance, Path.GetExtension(f)))
                .Select(LoadFile).FirstOrDefault(o => o != null);
        }
        /// <summary>All the assets of that type in that folder and its subfolders, sorted by name.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = path == null ? null : FindDir(path);
            if (dir == null) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => Fits(systemTypeInstance, Path.GetExtension(f)))
                .Select(LoadFile).Where(o => o != null)
                .OrderBy(o => o.name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Both do nothing in this stub, whereas Unity's versions unload asset memory, and Unity's
        /// UnloadUnusedAssets returns an AsyncOperation rather than void.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static void UnloadUnusedAssets() { }

        // ---- headers ----
        static void PngSize(byte[] d, out int w, out int h)
        {
            w = h = 1;
            if (d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return;
            w = Math.Max(1, (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19]);
            h = Math.Max(1, (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23]);
        }

        static float WavLength(byte[] d)
        {
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return 1f;
            int byteRate = 0, i = 12;
            while (i + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, i, 4);
                int size = BitConverter.ToInt32(d, i + 4);
                if (id == "fmt " && i + 20 <= d.Length) byteRate = BitConverter.ToInt32(d, i + 16);
                if (id == "data") return byteRate > 0 ? (float)Math.Min(size, d.Length - i - 8) / byteRate : 1f;
                if (size < 0) break;
                i += 8 + size + (size & 1);
            }
            return 1f;
        }
    }
}
