// Stand-in for the game engine's (UnityEngine) built-in components and services: camera, input, physics,
// renderers, textures, audio, PlayerPrefs, Resources, Application, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// The fullscreen flag is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Input
    {
        static bool held, wasHeld;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>The host's touch: where the pointer is, in pixels, and whether it is pressed.</summary>
        public static void SetMouse(float x, float y, bool pressed) { mousePosition = new Vector3(x, y, 0); held = pressed; }
        static bool down, up;
        internal static void NextFrame()
        {
            down = held && !wasHeld; up = !held && wasHeld; wasHeld = held;
        }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && held;
        /// <summary>The device has no keyboard.</summary>
        public static bool GetKeyDown(string name) => false;
    }

    /// <summary>An orthographic camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        float? fixedAspect;
        public float aspect { get => fixedAspect ?? (float)Screen.width / Screen.height; set => fixedAspect = value; }
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }
        /// <summary>
        /// Only an orthographic camera looking along +z is modelled, so every ray here points along
        /// +z whatever the camera's rotation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0.3f)), Vector3.forward);
    }

    public static class Physics
    {
        /// <summary>The nearest collider along the ray, triggers included.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Collider c in Engine.LiveColliders())
            {
                float? d = c.Hit(ray);
                if (d.HasValue && d.Value < best) { best = d.Value; hit = new RaycastHit { collider = c }; }
            }
            return hit.collider != null;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal Vector3 WorldCenter => transform.position;
        internal abstract Vector3 HalfSize { get; }
        internal float? Hit(Ray ray)
        {
            Vector3 c = WorldCenter, h = HalfSize;
            if (this is SphereCollider s)
            {
                float r = s.WorldRadius, dx = ray.origin.x - c.x, dy = ray.origin.y - c.y;
                if (dx * dx + dy * dy > r * r) return null;
                return c.z - ray.origin.z - MathF.Sqrt(r * r - dx * dx - dy * dy);
            }
            if (MathF.Abs(ray.origin.x - c.x) > h.x || MathF.Abs(ray.origin.y - c.y) > h.y) return null;
            return c.z - h.z - ray.origin.z;
        }
        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca = a.WorldCenter, cb = b.WorldCenter;
            if (a is SphereCollider sa && b is SphereCollider sb) return Vector3.Distance(ca, cb) <= sa.WorldRadius + sb.WorldRadius;
            Vector3 ha = a.HalfSize, hb = b.HalfSize;
            if (a is SphereCollider || b is SphereCollider)
            {
                (Vector3 sc, float r, Vector3 bc, Vector3 bh) = a is SphereCollider s ? (ca, s.WorldRadius, cb, hb) : (cb, ((SphereCollider)b).WorldRadius, ca, ha);
                float Gap(float p, float c, float h) => MathF.Max(0, MathF.Abs(p - c) - h);
                float gx = Gap(sc.x, bc.x, bh.x), gy = Gap(sc.y, bc.y, bh.y), gz = Gap(sc.z, bc.z, bh.z);
                return gx * gx + gy * gy + gz * gz <= r * r;
            }
            return MathF.Abs(ca.x - cb.x) <= ha.x + hb.x && MathF.Abs(ca.y - cb.y) <= ha.y + hb.y && MathF.Abs(ca.z - cb.z) <= ha.z + hb.z;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Takes the larger of the x and y scale only, where Unity scales a sphere's radius by the
        /// largest of all three axes.
        /// </summary>
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y)); } }
        internal override Vector3 HalfSize => new Vector3(WorldRadius, WorldRadius, WorldRadius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfSize { get { Vector3 s = transform.lossyScale; return new Vector3(MathF.Abs(size.x * s.x) / 2, MathF.Abs(size.y * s.y) / 2, MathF.Abs(size.z * s.z) / 2); } }
    }

    public class Rigidbody : Component { }
    public class Collision { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material sharedMaterial = new Material();
        bool ownCopy;
        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy) { sharedMaterial = new Material { color = sharedMaterial.color, name = sharedMaterial.name + " (Instance)" }; ownCopy = true; }
                return sharedMaterial;
            }
        }
        public Material[] materials => new[] { material };
        internal override void OnCloned(Component original) => ownCopy = false;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public class Sprite : Object { }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// ReadPixels and Apply do nothing here, so the texture never gains pixels; in Unity they
        /// copy from the active render target and upload the result.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A real PNG of the texture's size, every pixel blank.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, width); BigEndian(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BigEndian(byte[] b, int at, long v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b);
        }
    }

    public enum TextureFormat { RGB24 }
    public enum RenderTextureFormat { Default }
    public enum RenderTextureReadWrite { Linear }

    public class RenderTexture : Object
    {
        public int width, height;
        public static RenderTexture active;
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            => new RenderTexture { width = width, height = height };
        public static void ReleaseTemporary(RenderTexture texture) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, unlike Unity's Blit.
        /// </summary>
        public static void Blit(Texture2D source, RenderTexture dest) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => flags[name] = value;
        internal override void OnCloned(Component original) => typeof(Animator).GetField("flags", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new Dictionary<string, bool>());
    }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs; no sound is played.
        /// </summary>
        public void Play() => Debug.Log("music plays");
        public void Pause() => Debug.Log("music paused");
    }

    public class Canvas : Behaviour { }

    /// <summary>Key-value settings kept in a file; written on Save.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        /// <summary>Loads the settings from the file the host names; later saves go there.</summary>
        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t', 3);
                if (p.Length == 3) values[p[1]] = p[0] == "i" ? int.Parse(p[2]) : p[2];
            }
        }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        /// <summary>
        /// Nothing is written until Save is called, and nothing at all if Open was never called;
        /// Unity also saves PlayerPrefs on quit.
        /// </summary>
        public static void Save()
        {
            if (file != null)
                File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : "s") + "\t" + kv.Key + "\t" + kv.Value));
        }
    }

    /// <summary>Art from the placeholder files under the Resources folder; prefabs the host registers.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static void Register(string name, Object asset) => registered[name] = asset;

        public static T Load<T>(string name) where T : Object
        {
            if (registered.TryGetValue(name, out Object o)) return o as T;
            string path = Path.Combine(folder, name + ".png");
            if (!File.Exists(path)) return null;
            if (typeof(T) == typeof(Texture2D))
            {
                byte[] b = File.ReadAllBytes(path);
                int Int(int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
                return new Texture2D(Int(16), Int(20)) { name = name } as T;
            }
            return typeof(T) == typeof(Sprite) ? new Sprite { name = name } as T : null;
        }
        public static T[] LoadAll<T>(string name) where T : Object
        {
            T one = Load<T>(name);
            return one == null ? new T[0] : new[] { one };
        }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string temporaryCachePath { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-cache")).FullName;
        /// <summary>Shows the address on the screen output.</summary>
        public static void OpenURL(string url) => Console.WriteLine("[open] " + url);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The host's machine name, not Unity's device-specific identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    /// <summary>Logs to stderr, never to the screen output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarningFormat(string format, params object[] args) => Log(string.Format(format, args));
        internal static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
