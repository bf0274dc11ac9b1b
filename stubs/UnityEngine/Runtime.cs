// Stand-in for Unity's runtime services: logging, the application, PlayerPrefs (kept in a file
// under GAME_DATA), time, and what needs a device (it prints what it would do).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void LoadLevel(string name) => Engine.LoadLevel(name);
        public static void OpenURL(string url) => Console.WriteLine("[device] open URL " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;

        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, string[]>();
                return prefs;
            }
        }

        static void Set(string key, string type, string value)
        {
            // Written aside and moved in place, so a process ended mid-write keeps the last whole file.
            lock (File) { Prefs[key] = new[] { type, value }; System.IO.File.WriteAllText(File + ".new", JsonSerializer.Serialize(prefs)); System.IO.File.Move(File + ".new", File, true); }
        }

        static string Get(string key, string type) => Prefs.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => Get(key, "s") ?? "";
        public static int GetInt(string key) => int.Parse(Get(key, "i") ?? "0");
        public static float GetFloat(string key) => float.Parse(Get(key, "f") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static void SetInt(string key, int value) => Set(key, "i", value.ToString());
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float time => Engine.Now;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "host";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[device] vibrate");
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360, s = Math.Sin(half);
            return new Quaternion { x = (float)(axis.x * s), y = (float)(axis.y * s), z = (float)(axis.z * s), w = (float)Math.Cos(half) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A blank placeholder of that name: an object (prefab), texture or clip.</summary>
        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (!loaded.TryGetValue(key, out var o))
            {
                o = type == typeof(GameObject) || type == typeof(Object) ? new GameObject(path, null, true) : (Object)Activator.CreateInstance(type);
                o.name = path;
                loaded[key] = o;
            }
            return o;
        }

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var all = GameObject.All().Cast<Object>().Concat(GameObject.All().SelectMany(g => g.Components));
            return all.OfType<T>().ToArray();
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        internal byte[] data;
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static class ImageConversion
    {
        /// <summary>Keeps the bytes; a PNG's size is read off its header.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            tex.data = data;
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material(Shader shader) { this.shader = shader; }
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Console.WriteLine("[sound] play " + clip?.name + " (" + clip?.length + " s)");
        public void Stop() => Console.WriteLine("[sound] stop " + clip?.name);
    }

    public class ParticleSystem : Component
    {
        public float startSize;
        public void Play() => Play(true);
        public void Play(bool withChildren) => Console.WriteLine("[effect] play " + name);
        public void Stop() => Console.WriteLine("[effect] stop " + name);
    }
}
