// Stand-in for UnityEngine's value types, services (Time, Input, Application, PlayerPrefs, Resources, WWW) and plain components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        /// <summary>
        /// Unlike Unity, which clamps t to 0..1, this stub extrapolates: t = 2 from black to white
        /// gives 2 in each channel.
        /// </summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Clamp01(float f) { return Math.Max(0, Math.Min(1, f)); }
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed to a 720 by 1280 portrait screen here; Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>The folder from UNITY_PERSISTENT_DATA_PATH, else ./data; read once per process.</summary>
        public static readonly string persistentDataPath = Directory.CreateDirectory(
            Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "data")).FullName;

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only raises EngineHost.QuitRequested for the host to act on; Unity's player shuts down.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    /// <summary>Kept in PlayerPrefs.txt in the persistent folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                return values ?? (values = File.Exists(File_)
                    ? File.ReadAllLines(File_).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>());
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(File_, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        /// <summary>
        /// A key stored by SetString with non-numeric text throws FormatException here; Unity
        /// returns the default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? int.Parse(Values[key]) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static float GetFloat(string key, float defaultValue = 0) { return HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
    }

    /// <summary>Answers from the prefabs and sounds the host registered.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Engine.assets.TryGetValue(path, out var o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// Does nothing here; Unity frees unreferenced assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    /// <summary>Reads "file:" URLs at once; done by the next frame.</summary>
    public class WWW : IDisposable
    {
        readonly string path;
        public ThreadPriority threadPriority { get; set; }
        public bool isDone { get { return true; } }
        public string error { get; private set; }

        public WWW(string url)
        {
            path = url.StartsWith("file:") ? url.Substring(5) : url;
            if (!File.Exists(path)) error = "Couldn't open file " + path;
        }

        /// <summary>
        /// Gives a new blank 2 by 2 texture named after the path, whatever the file holds; Unity
        /// decodes the downloaded image into the texture.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(2, 2) { name = path }; } }

        public AssetBundle assetBundle
        {
            get { return error == null ? new AssetBundle { mainAsset = Resources.Load(File.ReadAllText(path).Trim()) } : null; }
        }

        public void Dispose() { }
    }

    /// <summary>A bundle file names its main asset, one of those the host registered.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32, RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// ReadPixels and Apply do nothing in this stub, so the texture stays blank; Unity copies
        /// pixels from the active render target and uploads them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of the texture's size; the pixels are blank.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 4 + 1) * height];
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true)) z.Write(raw);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = type.Select(c => (byte)c).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>Render leaves the target blank.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
    }

    public class Renderer : Behaviour
    {
        Material _material;
        /// <summary>
        /// Hands out one blank Material per renderer, made on first use; Unity gives an instance
        /// copied from the renderer's shared material.
        /// </summary>
        public Material material { get { return _material ?? (_material = new Material()); } }
    }

    public class Collider : Behaviour { }
    public class Animation : Behaviour { }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }

    /// <summary>Play and PlayOneShot print the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public void Play() { Debug.Log("Sound: " + (clip ? clip.name : "none") + " (volume " + volume + ")"); }
        public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + (clip ? clip.name : "none")); }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Stays in its current clip and records the triggers it is given.</summary>
    public class Animator : Behaviour
    {
        public AnimationClip currentClip;
        public readonly List<string> triggers = new List<string>();

        /// <summary>
        /// The layer argument is ignored here, so every layer reports currentClip; Unity answers
        /// for the layer asked.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            return currentClip ? new[] { new AnimatorClipInfo { clip = currentClip } } : new AnimatorClipInfo[0];
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Debug.Log("Animator " + gameObject.name + ": " + name);
        }
    }
}
