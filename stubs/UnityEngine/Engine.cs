// Stand-in for the game engine: the frame loop, scene loading, time, input, saved settings and
// the application. The host (the example or a test) registers scene builders and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static bool inFrame;
        static int pendingLoad = -1;
        static float fixedClock;

        internal class Pending
        {
            public readonly MonoBehaviour owner; public readonly string method; public float due; public readonly float rate;
            public Pending(MonoBehaviour owner, string method, float due, float rate) { this.owner = owner; this.method = method; this.due = due; this.rate = rate; }
        }

        static Engine() => CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        /// <summary>Where PlayerPrefs and written files live; set by the host before the first scene.</summary>
        public static string DataPath
        {
            get => Application.dataPath;
            set { Application.dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); }
        }

        /// <summary>Any live object by name, active or not: the active one first.</summary>
        public static GameObject FindAny(string name) =>
            objects.Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

        public static IEnumerable<T> All<T>() where T : Component =>
            objects.ToList().SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed);

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

        /// <summary>Drops every object and timer, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) Kill(go);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); invokes.Clear(); routines.Clear(); toDestroy.Clear();
            scenes.Clear(); pendingLoad = -1; fixedClock = 0;
            Time.time = 0; Time.timeScale = 1; Time.frameCount = 0;
            Physics.contacts.Clear();
            AudioListener.pause = false;
            Input.Release();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>One frame in the engine's order.</summary>
        public static void Frame()
        {
            inFrame = true;
            Input.BeginFrame();
            Time.frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour mb in Live())
                if (!mb.started) { mb.started = true; mb.SendMessageTo("Start"); }
            float frameDelta = Time.deltaTime;
            while (fixedClock + Time.fixedDeltaTime <= Time.time)
            {
                fixedClock += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Call("Update");
            foreach (Pending p in invokes.ToList())
            {
                if (p.due > Time.time || !invokes.Contains(p)) continue;
                if (p.owner.destroyed) { invokes.Remove(p); continue; }
                if (p.rate < 0) invokes.Remove(p); else p.due += Math.Max(p.rate, 1e-4f);
                p.owner.SendMessageTo(p.method);
            }
            foreach (Coroutine r in routines.ToList())
                if (!r.endOfFrame && Ready(r)) Step(r);
            Call("LateUpdate");
            foreach (Coroutine r in routines.ToList())
                if (r.endOfFrame && !r.done) { r.endOfFrame = false; Step(r); }
            routines.RemoveAll(r => r.done || r.owner.destroyed);
            foreach (Object o in toDestroy.ToList()) Kill(o);
            toDestroy.Clear();
            inFrame = false;
            if (pendingLoad >= 0) { int n = pendingLoad; pendingLoad = -1; LoadScene(n); }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.ToList().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.started) mb.SendMessageTo(message);
        }

        internal static void LogException(Exception e) => Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        // ---- objects ----

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; mb.SendMessageTo("Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.SendMessageTo("OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (active && !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (active) Activate(mb);
                else
                {
                    if (mb.enabled && mb.awoken) mb.SendMessageTo("OnDisable");
                    routines.ForEach(r => { if (r.owner == mb) r.done = true; });
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null) return;
            if (inFrame) toDestroy.Add(obj); else Kill(obj);
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
                        if (mb.enabled && mb.awoken && !mb.destroyed) mb.SendMessageTo("OnDisable");
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                foreach (Component c in go.components) Forget(c);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabled && mb.awoken && c.gameObject.activeInHierarchy) mb.SendMessageTo("OnDisable");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                invokes.RemoveAll(p => p.owner == mb);
                routines.ForEach(r => { if (r.owner == mb) r.done = true; });
            }
            if (c is Collider col) colliders.Remove(col);
        }

        // ---- coroutines ----

        internal static Coroutine Start(Coroutine r)
        {
            routines.Add(r);
            Step(r);
            return r;
        }

        static bool Ready(Coroutine r) =>
            !r.done && r.lastFrame != Time.frameCount && !r.owner.destroyed && r.owner.gameObject.activeInHierarchy
            && Time.time >= r.resumeAt && (r.waitFor == null || r.waitFor.done);

        static void Step(Coroutine r)
        {
            r.lastFrame = Time.frameCount;
            r.waitFor = null;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); r.done = true; return; }
                if (!moved) { r.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator inner: r.stack.Push(inner); continue;
                    case WaitForSeconds w: r.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: r.endOfFrame = true; return;
                    case Coroutine other: r.waitFor = other; return;
                    default: return;
                }
            }
            r.done = true;
        }

        // ---- scenes ----

        internal static void RequestLoad(int index)
        {
            if (inFrame) pendingLoad = index; else LoadScene(index);
        }

        /// <summary>Destroys all but the kept objects, builds the scene, then tells every script it loaded.</summary>
        public static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var scene)) throw new ArgumentException("No scene " + index);
            foreach (GameObject go in objects.ToList())
                if (go.transform._parent == null && !go.keepOnLoad) Kill(go);
            Application.loadedLevel = index;
            SceneState.activeName = scene.name;
            scene.build();
            foreach (MonoBehaviour mb in Live().ToList()) mb.SendMessageTo("OnLevelWasLoaded", index);
        }

        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at a sixtieth of a second for every frame, unlike Unity, which measures the real
        /// time between frames; so each Frame call moves Time.time on by 1/60 times timeScale.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        internal static string dataPath = Path.Combine(Path.GetTempPath(), "rcgame-data");
        /// <summary>The machine's own: a desktop player.</summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int loadedLevel { get; internal set; }
        /// <summary>
        /// Only stored: frames run only when the host calls Frame, so this setting changes nothing
        /// here, unlike Unity, which paces its frame loop by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => dataPath;
        /// <summary>
        /// Called outside a frame, this loads at once, and inside one it waits for the end of that
        /// frame; an index no scene was registered under throws ArgumentException. Unity instead
        /// loads in the next frame and logs an error for an unknown level.
        /// </summary>
        public static void LoadLevel(int index) => Engine.RequestLoad(index);
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so the host can pick a size; in Unity these two are read-only and follow
        /// the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// Only stores and prints the numbers and ignores fullscreen, unlike Unity, which resizes
        /// the real display.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w; height = h;
            Console.WriteLine("Resolution: " + w + "x" + h);
        }
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            public static Scene GetActiveScene() => new Scene { name = SceneState.activeName };
            /// <summary>
            /// A name no scene was registered under makes First throw InvalidOperationException,
            /// unlike Unity, which logs an error and loads nothing; the timing follows
            /// Application.LoadLevel above.
            /// </summary>
            public static void LoadScene(string name) => Engine.RequestLoad(Engine.SceneIndex(name));
        }
    }

    static class SceneState
    {
        internal static string activeName = string.Empty;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Derived only from the machine name, so two machines with the same name share an
        /// identifier, unlike Unity, which draws on hardware or system identifiers.
        /// </summary>
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    /// <summary>The host sets the mouse, held keys and typed text; scripts read them.</summary>
    public static class Input
    {
        static bool mouseHeld, mouseWas;
        static readonly HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static string typed = string.Empty;
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = string.Empty;

        public static void SetMouse(Vector3 position, bool down) { mousePosition = position; mouseHeld = down; }
        public static void SetKey(string key, bool down) { if (down) held.Add(key.ToLowerInvariant()); else held.Remove(key.ToLowerInvariant()); }
        public static void Type(string text) => typed += text;
        internal static void Release() { mouseHeld = mouseWas = false; held.Clear(); heldBefore.Clear(); typed = inputString = string.Empty; }

        static bool clickDown, clickUp;
        internal static void BeginFrame()
        {
            clickDown = mouseHeld && !mouseWas;
            clickUp = !mouseHeld && mouseWas;
            mouseWas = mouseHeld;
            downNow.Clear();
            downNow.UnionWith(held.Except(heldBefore));
            heldBefore.Clear();
            heldBefore.UnionWith(held);
            inputString = typed;
            typed = string.Empty;
            TouchScreenKeyboard.Feed(inputString);
        }
        static readonly HashSet<string> downNow = new HashSet<string>();

        /// <summary>
        /// Only button 0 is tracked; buttons 1 and 2 always read false here, unlike Unity, which
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && clickDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && clickUp;
        public static bool GetKey(KeyCode key) => held.Contains(Name(key));
        public static bool GetKeyDown(string key) => downNow.Contains(key.ToLowerInvariant());
        static string Name(KeyCode key) => key switch
        {
            KeyCode.UpArrow => "up", KeyCode.DownArrow => "down", KeyCode.LeftArrow => "left", _ => "right"
        };
    }

    /// <summary>The on-screen keyboard: the host's typed text lands in the open one.</summary>
    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;
        public string text;
        public static TouchScreenKeyboard Open(string text) => open = new TouchScreenKeyboard { text = text };
        internal static void Feed(string typed)
        {
            if (open == null) return;
            foreach (char c in typed)
                open.text = c == '\b' ? (open.text.Length > 0 ? open.text.Remove(open.text.Length - 1) : open.text) : open.text + c;
        }
    }

    /// <summary>Saved settings, kept in a file under persistentDataPath so they last between runs.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            /// <summary>
            /// Each type has its own dictionary, so one key can hold an int, a float and a string
            /// at once, unlike Unity, where a key holds one value and setting it with another type
            /// replaces it.
            /// </summary>
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store = new Store();
        static string FilePath => Path.Combine(Application.dataPath, "prefs.json");

        internal static void Load() =>
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        /// <summary>
        /// Runs after every Set call and rewrites the whole file, unlike Unity, which writes to
        /// disk on a public Save or on quit.
        /// </summary>
        static void Save()
        {
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }

        public static int GetInt(string key) => store.ints.TryGetValue(key, out int v) ? v : 0;
        public static float GetFloat(string key) => store.floats.TryGetValue(key, out float v) ? v : 0;
        public static string GetString(string key) => store.strings.TryGetValue(key, out string v) ? v : string.Empty;
        public static void SetInt(string key, int value) { store.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { store.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { store.strings[key] = value; Save(); }
    }
}
