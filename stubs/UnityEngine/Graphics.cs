// Stands in for Unity's rendering types: renderers, materials, shaders, textures, lights, text assets, gizmos.
// Nothing is drawn: they hold the values the scripts set and read (textures are blank, with a size).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Renderers keep one material array that sharedMaterial reads and writes directly, while
    /// materials and material first replace it with per-renderer copies. Materials hold colors and
    /// floats keyed by Shader.PropertyToID numbers.
    /// </summary>
    public class Renderer : Component
    {
        Material[] _materials;
        [NonSerialized] bool _own;
        public bool enabled { get; set; } = true;
        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!_own) _materials = _materials == null ? new[] { new Material { name = name } } : Array.ConvertAll(_materials, m => m == null ? null : new Material(m));
                _own = true;
                return _materials;
            }
            set { _materials = value; _own = true; }
        }
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
        public Material sharedMaterial
        {
            // With nothing assigned this makes a material named after the renderer, where Unity
            // returns null.
            get { if (_materials == null) _materials = new[] { new Material { name = name } }; return _materials[0]; }
            set { if (_materials == null) _materials = new Material[1]; _materials[0] = value; }
        }
        /// <summary>
        /// Here only enabled and active; Unity's isVisible is true only while some camera renders
        /// the object.
        /// </summary>
        public bool isVisible { get { return enabled && go.activeInHierarchy; } }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 1f;
        public void Clear() { }
    }

    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }
    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        public Material() { }
        public Material(Material source) { name = source.name; renderQueue = source.renderQueue; mainTexture = source.mainTexture; foreach (var kv in source._colors) _colors[kv.Key] = kv.Value; foreach (var kv in source._floats) _floats[kv.Key] = kv.Value; }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
        public void SetColor(int nameID, Color value) { _colors[nameID] = value; }
        public Color GetColor(int nameID) { return _colors.TryGetValue(nameID, out Color c) ? c : Color.white; }
        public void SetFloat(int nameID, float value) { _floats[nameID] = value; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
        }
        /// <summary>
        /// Any name yields a new Shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Pixels given to SetPixels are dropped and this always returns a zeroed width-by-height
        /// array, unlike Unity, which keeps what was set.
        /// </summary>
        public Color[] GetPixels() { return new Color[width * height]; }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { }
        public void Apply() { }

        // A real (blank, transparent) PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, width); BE(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;   // 8-bit RGBA
            Chunk(png, "IHDR", ihdr);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                for (int i = 0; i < height; i++) z.Write(row);
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head[4..]) crc = Crc(crc, b);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            BE(tail, 0, (int)~crc);
            s.Write(tail);
        }
        static uint Crc(uint c, byte b)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }

        // Width and height from a PNG or JPEG header; null if the bytes are neither.
        internal static Texture2D FromImageBytes(byte[] b)
        {
            if (b.Length > 24 && b[0] == 137 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                for (int i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    int marker = b[i + 1], len = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new Texture2D(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    i += 2 + len;
                }
            return null;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        readonly string _text;
        public TextAsset(string text) { _text = text; }
        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
