// Stand-in for the rest of the Unity engine the scripts call: time, screen, input (touches fed by the
// start, mouse derived from the first touch), camera, rendering objects that only keep their values,
// audio that remembers what it played, PlayerPrefs kept in a file, Application's settings, Debug to the
// console, WWW over real HTTP, and AssetBundle (a bundle file holds the name the start registered).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>The stand-in's settings (environment: GAME_DATA, GAME_PLATFORM) and what it recorded.</summary>
    public static class Stand
    {
        public static List<string> opened = new List<string>();
        internal static void Reset()
        {
            opened.Clear(); Physics.Reset(); GUI.labels.Clear();
            Application.platform = Environment.GetEnvironmentVariable("GAME_PLATFORM") == "IPhonePlayer" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
            UnityEngine.Analytics.Analytics.events.Clear();
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
            UnityEngine.Advertisements.Advertisement.Reset();
            UnityEngine.Purchasing.UnityPurchasing.Reset();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 1/60 second every frame, unlike Unity, where it is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    /// <summary>The screen's size, which the engine does not give while a component is being built.</summary>
    public static class Screen
    {
        public static int width => Engine.NotBuilding("Screen.width", 1080);
        public static int height => Engine.NotBuilding("Screen.height", 1920);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>Called by the start: the touches of the coming frame.</summary>
        public static void SetTouches(params Touch[] t) { touches = t; if (t.Length > 0) mousePosition = t[0].position; }
        internal static void Reset() => touches = new Touch[0];
        internal static void EndFrame() => touches = touches.Where(t => t.phase != TouchPhase.Ended)
            .Select(t => new Touch { fingerId = t.fingerId, phase = TouchPhase.Stationary, position = t.position }).ToArray();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => touches.Length > 0 && touches[0].phase == TouchPhase.Began;
        public static bool GetMouseButton(int button) => touches.Length > 0 && touches[0].phase != TouchPhase.Ended;
        public static bool GetMouseButtonUp(int button) => touches.Length > 0 && touches[0].phase == TouchPhase.Ended;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public static Camera main => (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).tag == "MainCamera");
        Vector3 Local(float vx, float vy, float z)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f), aspect = (float)Screen.width / Screen.height;
            return new Vector3((vx * 2f - 1f) * tan * aspect * z, (vy * 2f - 1f) * tan * z, z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 l = Local(p.x / Screen.width, p.y / Screen.height, nearClipPlane);
            return new Ray(transform.position + transform.rotation * l, transform.rotation * l);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + transform.rotation * Local(v.x, v.y, v.z);
    }

    public class Light : Behaviour { }

    /// <summary>
    /// Any name gives a new shader here, while Unity's Shader.Find returns null for a shader it
    /// cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Shader shader) { name = shader == null ? "Material" : shader.name; }
        public Material(Material source) { color = source.color; name = source.name + " (Instance)"; }
        /// <summary>
        /// Only these two property names are kept and any other is dropped, whereas Unity sets
        /// whatever property the shader has.
        /// </summary>
        public void SetColor(string property, Color value) { if (property == "_Color" || property == "_TintColor") color = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles;
        public Vector2[] uv;
        public Bounds bounds;
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) return;
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool own;
        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get { if (!own && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; }
            set { sharedMaterial = value; own = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }
    public class LineRenderer : Renderer
    {
        public int sortingOrder;
        public float widthMultiplier = 1f;
        internal Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public enum TextureFormat { RGB24 }
    public class Texture2D : Object
    {
        public int width, height;
        internal Color32[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(205, 205, 205, 255);
        }
        /// <summary>Reads the screen, which is blank here: nothing is drawn. A region that leaves the screen or
        /// does not fit the texture is not read, and an error is logged.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (source.x < 0 || source.y < 0 || source.x + source.width > Screen.width || source.y + source.height > Screen.height
                || destX + source.width > width || destY + source.height > height)
            {
                Debug.LogError("ReadPixels: the region is out of bounds");
                return;
            }
            for (int y = destY; y < destY + (int)source.height; y++)
                for (int x = destX; x < destX + (int)source.width; x++)
                    pixels[y * width + x] = new Color32(0, 0, 0, 255);
        }
        /// <summary>
        /// Does nothing here, since the pixels live in the array already; Unity uploads them to the
        /// graphics card.
        /// </summary>
        public void Apply() { }
        /// <summary>A real PNG (8-bit RGB) of the texture's pixels, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); }
            }
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionMode.Compress, true)) raw.WriteTo(d);
            uint a = 1, b = 0;
            foreach (byte c in raw.ToArray()) { a = (a + c) % 65521; b = (b + a) % 65521; }
            Be(z, b << 16 | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream(); Be(ihdr, (uint)width); Be(ihdr, (uint)height); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            Be(s, (uint)data.Length);
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte c in body) { crc ^= c; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1; }
            Be(s, ~crc);
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Every argument is ignored and the sprite holds no texture or rect, unlike Unity's.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite();
    }

    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        /// <summary>What this source played, newest last.</summary>
        public List<string> played = new List<string>();
        public void Play() => played.Add(clip == null ? "" : clip.name);
        public void PlayOneShot(AudioClip clip, float volumeScale) => played.Add(clip == null ? "" : clip.name);
    }

    public class UnityException : Exception { public UnityException() { } public UnityException(string m) : base(m) { } }

    public static class Debug
    {
        /// <summary>
        /// Always true here, while Unity gives false in a build not made for debugging.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        internal static void Load()
        {
            values = !System.IO.File.Exists(File) ? new Dictionary<string, string>()
                : System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        }
        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity writes its preferences on Save
        /// or on quitting.
        /// </summary>
        static void Set(string key, string value) { values[key] = value; Save(); }
        internal static void Save() => System.IO.File.WriteAllLines(File, values.Select(kv => kv.Key + "\t" + kv.Value));
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() { values.Clear(); Save(); }
        public static int GetInt(string key, int defaultValue = 0) { string v; int i; return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue = 0f)
        { string v; float f; return values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue; }
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; }
        /// <summary>
        /// A fixed string here rather than the version from the player settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// The value is dropped, so frame pacing never changes.
        /// </summary>
        public static int targetFrameRate { set { } }
        /// <summary>
        /// Always reachable here, whatever the real network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get { var p = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "data"); Directory.CreateDirectory(p); return p; }
        }
        public static void OpenURL(string url) { Stand.opened.Add(url); Console.WriteLine("OpenURL: " + url); }
    }

    /// <summary>
    /// Does nothing here, unlike the device vibration in Unity.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }
    public enum ShadowQuality { Disable, All }
    public static class QualitySettings { public static ShadowQuality shadows { get; set; } }
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }
    public static class Resources { public static void UnloadUnusedAssets() { } }

    public enum TextAnchor { UpperLeft }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle { public TextAnchor alignment; public int fontSize; public GUIStyleState normal = new GUIStyleState(); }
    public static class GUI
    {
        /// <summary>The labels drawn in the last frame.</summary>
        public static List<string> labels = new List<string>();
        /// <summary>
        /// Draws nothing and ignores position and style; only the text is recorded.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }
    public static class Gizmos
    {
        public static Color color { set { } }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    /// <summary>A real HTTP request, GET or (with data) a form POST, run on a thread until isDone. Frames run
    /// faster than real time here, so a coroutine waiting on it holds the frame until it is done.</summary>
    public class WWW
    {
        readonly System.Threading.ManualResetEventSlim done = new System.Threading.ManualResetEventSlim();
        internal bool Wait() => done.Wait(15000);
        public void Dispose() => done.Dispose();
        public string error;
        public byte[] bytes = new byte[0];
        public WWW(string url, byte[] postData = null)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    var req = (HttpWebRequest)WebRequest.Create(url);
                    req.Timeout = 10000;
                    if (postData != null)
                    {
                        req.Method = "POST"; req.ContentType = "application/x-www-form-urlencoded";
                        using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                    }
                    using (var res = req.GetResponse())
                    using (var s = res.GetResponseStream()) { var m = new MemoryStream(); s.CopyTo(m); bytes = m.ToArray(); }
                }
                catch (WebException e)
                {
                    var r = e.Response as HttpWebResponse;
                    error = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
                }
                catch (Exception e) { error = e.Message; }
                done.Set();
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>The engine's bundle format is not rebuilt: a bundle file holds the bundle's name, and its
    /// assets are what the start registered under that name.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();
        public static void Register(string name, params Object[] assets) => registered[name] = assets;
        public static AssetBundle LoadFromFile(string path)
        {
            string name;
            try { name = System.IO.File.ReadAllText(path).Trim(); } catch (Exception) { return null; }
            return registered.ContainsKey(name) ? new AssetBundle { name = name } : null;
        }
        public Object[] LoadAllAssets() => registered[name];
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// A fresh object made once here, not the scene's active event system as in Unity.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>
        /// Always false here, so pointer checks never block input over UI.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    /// <summary>Listeners on objects inside a copied prefab are pointed at the copies, as the engine's
    /// persistent listeners are.</summary>
    public abstract class UnityEventBase { internal List<Delegate> calls = new List<Delegate>(); }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToList()) c(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> c in calls.ToList()) c(arg); }
    }
}
