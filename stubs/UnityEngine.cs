// Stand-in for the Unity engine (UnityEngine), which can't run here: the object model, the frame
// loop and the engine services that the game's scripts call, in plain code. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// Destroys at once here, unlike Unity, which delays destruction until after the current
        /// frame's update loop.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject g)
            {
                // No OnDisable or OnDestroy message is sent here, unlike Unity, which sends them
                // to the destroyed components.
                g.components.ForEach(c => c.destroyed = true);
                Engine.scene.Remove(g);
            }
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
            if (obj is not null)
                obj.destroyed = true;
        }

        /// <summary>
        /// A component argument throws here, unlike Unity, which keeps the component's whole
        /// object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject;
            var copy = new GameObject(source.name + "(Clone)");
            copy.components.Clear();
            foreach (var c in source.components)
            {
                // A shallow copy: reference fields such as lists are shared with the original
                // here, while Unity copies serialized data and remaps references inside the clone.
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
                if (k is Transform t)
                    copy.transform = t;
            }
            // Only Awake is sent, with no OnEnable, which Unity sends after Awake to enabled
            // behaviours on active objects.
            copy.components.ToList().ForEach(k => Engine.Send(k, "Awake"));
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Awake has already run before the position and rotation below are set, unlike Unity,
            // which places the clone first.
            var copy = Instantiate(original);
            (copy as GameObject).transform.position = position;
            (copy as GameObject).transform.rotation = rotation;
            return copy;
        }

        public static Object FindObjectOfType(Type type) =>
            Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        /// <summary>
        /// A name containing '/' is matched literally here, unlike Unity, which reads it as a
        /// hierarchy path.
        /// </summary>
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeSelf && g.name == name);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// No OnEnable or OnDisable is sent here, and running coroutines keep going, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            // As at Instantiate, only Awake is sent, and even on an inactive object, where Unity
            // waits for activation.
            Engine.Send(c, "Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing here, unlike Unity, which returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (Engine.Step(routine))
                Engine.routines.Add((this, routine));
        }

        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.Any).Invoke(this, null));
    }

    public class YieldInstruction
    {
        internal virtual bool waiting => false;
    }

    public class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The deadline is fixed at construction here; Unity starts the wait when the instruction
        /// is yielded, so a cached instance waits again each time.
        /// </summary>
        public WaitForSeconds(float seconds) => until = Time.realtimeSinceStartup + seconds;
        internal override bool waiting => Time.realtimeSinceStartup < until;
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class AsyncOperation : YieldInstruction { }

    /// <summary>
    /// The host's side of the engine: the scene's objects and the frame loop.
    /// </summary>
    public static class Engine
    {
        internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame, nextFrame;

        internal static List<MonoBehaviour> Behaviours() =>
            scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        /// <summary>Sends a message by name, at any visibility; an exception is logged, as Unity does.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            try
            {
                if (c)
                    c.GetType().GetMethod(message, Any)?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
        }

        /// <summary>Destroys every object and coroutine, as a new start of the player.</summary>
        public static void Clear()
        {
            scene.ToList().ForEach(Object.Destroy);
            routines.Clear();
        }

        public static void Frame()
        {
            double start = clock.Elapsed.TotalSeconds;
            Time.unscaledDeltaTime = (float)(start - lastFrame);
            lastFrame = start;
            Time.frameCount++;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Sends Start, Update and OnGUI only; Unity also sends FixedUpdate and LateUpdate each
            // frame.
            Behaviours().ForEach(b => Send(b, "Update"));
            foreach (var r in routines.ToList())
            {
                if (r.routine.Current is YieldInstruction y && y.waiting && r.owner)
                    continue;
                if (!r.owner || !Step(r.routine))
                    routines.Remove(r);
            }
            Behaviours().ForEach(b => Send(b, "OnGUI"));
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            nextFrame = Math.Max(nextFrame + 1.0 / rate, start);
            while (clock.Elapsed.TotalSeconds < nextFrame)
                Thread.Sleep(1);
        }

        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
                Frame();
            while (clock.Elapsed.TotalSeconds < end);
        }
    }

    public static class Time
    {
        public static int frameCount;
        public static float unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)Engine.clock.Elapsed.TotalSeconds;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Host call: registers an asset and takes its object out of the scene.</summary>
        public static void Add(string path, GameObject asset)
        {
            assets[path] = asset;
            Engine.scene.Remove(asset);
        }

        public static Object Load(string path) => assets.GetValueOrDefault(path);
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        // The assets are the host's data, held for the whole run: there is nothing to unload.
        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, object> prefs = Read();

        // One pref a line: type tag, key and value, separated by tabs.
        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (File.Exists(FileName))
                foreach (var p in File.ReadAllLines(FileName).Select(l => l.Split('\t', 3)))
                    d[p[1]] = p[0] == "I" ? int.Parse(p[2]) : p[0] == "F" ? float.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
            return d;
        }

        public static void Save() => File.WriteAllLines(FileName, prefs.Select(p =>
            (p.Value is int ? "I" : p.Value is float ? "F" : "S") + "\t" + p.Key + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));

        public static int GetInt(string key, int defaultValue = 0) => prefs.GetValueOrDefault(key) is int v ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.GetValueOrDefault(key) is float v ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.GetValueOrDefault(key) as string ?? defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, Switch = 32 }
    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Russian, Spanish, Thai, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = Language(CultureInfo.CurrentUICulture);
        public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        // "Chinese (Simplified)" is ChineseSimplified; a culture that fits no member is Unknown.
        static SystemLanguage Language(CultureInfo c) =>
            Enum.TryParse(new string((c.IsNeutralCulture ? c : c.Parent).EnglishName.Where(char.IsLetter).ToArray()), out SystemLanguage l) ? l : SystemLanguage.Unknown;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list here; Unity reports the display's supported modes.
        /// </summary>
        public static Resolution[] resolutions = { new Resolution(1280, 720), new Resolution(1600, 900), new Resolution(1920, 1080) };
        public static int width = 1920;
        public static int height = 1080;
        public static bool fullScreen = true;
        /// <summary>
        /// Follows SetResolution here; Unity gives the desktop's resolution in windowed mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution(width, height);

        /// <summary>
        /// Applies at once here; Unity switches when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
            Debug.Log("Screen mode " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public class Camera : Behaviour
    {
        public bool allowMSAA = true;
    }

    public record struct Resolution(int width, int height);
    public record struct Rect(float x, float y, float width, float height);

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0, 0);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // v + 2w(q x v) + 2q x (q x v), for a unit quaternion q.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public static class GUI
    {
        static readonly Dictionary<Rect, string> shown = new Dictionary<Rect, string>();

        /// <summary>Prints the text when it differs from what the rect last showed.</summary>
        public static void Label(Rect position, string text)
        {
            if (shown.GetValueOrDefault(position) != text)
                Console.WriteLine(shown[position] = text);
        }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        // Nothing is drawn, so a button is never clicked.
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
    }

    public class AudioClip : Object { }
    public class Material : Object { }
    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound " + clip?.name + " at volume " + volume);
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
    }
}
