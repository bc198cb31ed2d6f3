// Stand-in for the game engine's graphics. No renderer: cameras compute rays and viewport points,
// materials and textures hold their values and pixels, and PNG files are real.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public float aspect => (float)Screen.width / Screen.height;

        Vector3 Ndc(Vector3 screen) => new Vector3(screen.x / Screen.width * 2 - 1, screen.y / Screen.height * 2 - 1, 0);
        float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>Looks along the transform's forward.</summary>
        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 n = Ndc(screen), offset = transform.right * (n.x * HalfHeight * aspect) + transform.up * (n.y * HalfHeight);
            return orthographic ? new Ray(transform.position + offset, transform.forward) : new Ray(transform.position, transform.forward + offset);
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float scale = orthographic ? 1 : (local.z == 0 ? 1e-6f : local.z);
            return new Vector3((local.x / scale / (HalfHeight * aspect) + 1) / 2, (local.y / scale / HalfHeight + 1) / 2, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A new mesh reports a unit box at the origin here, whereas in Unity a new, empty mesh has
        /// bounds of zero size.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material[] _shared = new Material[1];
        bool owned;
        public bool enabled { get => _enabled; set => _enabled = value; }

        /// <summary>The first material; the others stay.</summary>
        public Material sharedMaterial
        {
            get => _shared[0];
            set { _shared = (Material[])_shared.Clone(); _shared[0] = value; owned = false; }
        }

        /// <summary>The renderer's own copy, made the first time it is read.</summary>
        public Material material
        {
            get { Own(); return _shared[0]; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { Own(); return (Material[])_shared.Clone(); }
            set { _shared = (Material[])value.Clone(); owned = false; }
        }
        void Own()
        {
            if (owned) return;
            for (int i = 0; i < _shared.Length; i++)
                _shared[i] = _shared[i] == null ? new Material((Shader)null) : new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
            owned = true;
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>Shaders the project holds; the host names them.</summary>
        public static void Add(string name) => known[name] = new Shader { name = name };
        public static Shader Find(string name) => known.TryGetValue(name, out Shader s) ? s : null;
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.values) values[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => values.TryGetValue("_MainTex", out object t) ? (Texture)t : null; set => values["_MainTex"] = value; }
        public Color GetColor(string property) => values.TryGetValue(property, out object c) ? (Color)c : Color.white;
        public void SetColor(string property, Color value) => values[property] = value;
        public void SetFloat(int id, float value) => values["#" + id] = value;
        public float GetFloat(int id) => values.TryGetValue("#" + id, out object v) ? (float)v : 0;
        public void SetTextureOffset(string property, Vector2 offset) => values[property + "_ST"] = offset;
        public Vector2 GetTextureOffset(string property) => values.TryGetValue(property + "_ST", out object v) ? (Vector2)v : Vector2.zero;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode;
    }

    public class Sprite : Object { }

    /// <summary>A texture with real pixels, stored bottom row first.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        /// <summary>
        /// The format and mipmap arguments are ignored: pixels are kept as float colours, so they
        /// are not rounded to 8 bits as an RGBA32 texture in Unity would be, and no mip levels
        /// exist.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
            else { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            return y * width + x;
        }
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// The mip level is ignored and the full-size pixels come back, whereas Unity returns that
        /// level's smaller array.
        /// </summary>
        public Color[] GetPixels(int mipLevel) => GetPixels();
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        /// <summary>
        /// Does nothing here, whereas Unity uploads the pixels to the GPU; GetPixel here reads the
        /// array directly.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads the screen, which no renderer draws: black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) pixels[(destY + y) * width + destX + x] = Color.black;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255));
                }
            }
            var deflated = new MemoryStream();
            using (var z = new ZLibStream(deflated, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width); BigEndian(header, 4, height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", deflated.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4]; BigEndian(head, 0, data.Length); s.Write(head);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(head, 0, (int)~crc); s.Write(head);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the blank screen as a PNG; a relative path lands under persistentDataPath.</summary>
        public static void CaptureScreenshot(string path, int superSize)
        {
            int k = Math.Max(1, superSize);
            var tex = new Texture2D(Screen.width * k, Screen.height * k);
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            string full = Path.Combine(Application.persistentDataPath, path);
            File.WriteAllBytes(full, tex.EncodeToPNG());
            Console.WriteLine("Screenshot: " + full);
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }
        /// <summary>
        /// The count only grows here, whereas in Unity emitted particles expire after their
        /// lifetime and the count falls.
        /// </summary>
        public void Emit(int count) => particleCount += count;
    }

    /// <summary>No animation is drawn: playing and rewinding change nothing the scripts read.</summary>
    public class Animation : Behaviour
    {
        public bool Play() => true;
        public void Rewind() { }
    }
}
