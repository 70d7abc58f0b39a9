// A plain stand-in for the Unity engine: the player loop (scene loading, script lifecycle, frames), Time, Input, Debug,
// SceneManager, Application, Cursor and PlayerPrefs. The host registers scene builders and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static double fixedTime;
        internal static float groundY;

        /// <summary>The scene now loaded.</summary>
        public static string SceneName { get; private set; }

        /// <summary>Lines from Debug.Log/LogWarning/LogError, for the host to show.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Names of the clips played, for the host to show.</summary>
        public static readonly List<string> Sounds = new List<string>();

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void Load(string name)
        {
            LoadScene(name);
            LoadPending();
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingScene = name;
        }

        static void LoadPending()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            // The old scene's objects are only marked destroyed. No OnDisable or OnDestroy runs,
            // unlike Unity, which calls both on the scripts of an unloaded scene.
            foreach (GameObject go in objects.ToList()) MarkDestroyed(go);
            objects.Clear();
            destroyQueue.Clear();
            Physics.pairs.Clear();
            EventSystems.EventSystem.current = null;
            SceneName = name;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            UpdateGround();
            foreach (GameObject go in objects.ToList())
                if (go.activeInHierarchy) Activate(go);
        }

        /// <summary>The clock of a fresh program start: time 0, normal speed.</summary>
        public static void ResetClock()
        {
            Time.timeAsDouble = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            fixedTime = 0;
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = 1f / 60f;
            double dt = Time.unscaledDeltaTime * (double)Time.timeScale;
            Time.timeAsDouble += dt;
            UpdateGround();
            while (fixedTime + Time.fixedDeltaTime <= Time.timeAsDouble)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // Only scripts that have already started get FixedUpdate, and Start runs after
                // this loop. A new script therefore misses the fixed steps of its first frame,
                // while Unity calls Start before the first FixedUpdate.
                foreach (MonoBehaviour b in Scripts()) if (Runs(b)) CallHook(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = (float)dt;
            foreach (MonoBehaviour b in Scripts())
            {
                if (b.started || !b.awoken || !b.isActiveAndEnabled) continue;
                b.started = true;
                CallHook(b, "Start");
            }
            // No LateUpdate pass follows in this stub, unlike Unity, which calls LateUpdate on
            // every active script after Update each frame.
            foreach (MonoBehaviour b in Scripts()) if (Runs(b)) CallHook(b, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (Animator a in All<Animator>()) if (a.isActiveAndEnabled) a.Tick(Time.deltaTime);
            foreach (AI.NavMeshAgent agent in All<AI.NavMeshAgent>()) if (agent.isActiveAndEnabled) agent.Tick(Time.deltaTime);
            ProcessDestroys();
            LoadPending();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames && !Application.hasQuit; i++) Frame();
        }

        /// <summary>The scene's objects in creation order, for the host.</summary>
        public static List<GameObject> Objects => Live().ToList();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);

        internal static List<T> All<T>() => Live().SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToList();

        static List<MonoBehaviour> Scripts() => All<MonoBehaviour>();

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.started && b.isActiveAndEnabled;

        static void UpdateGround()
        {
            Terrain terrain = All<Terrain>().FirstOrDefault(t => t.gameObject.activeInHierarchy);
            groundY = terrain != null ? terrain.GetPosition().y : 0f;
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) Wake(b);
        }

        internal static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                CallHook(b, "Awake");
            }
            if (b.enabled && !b.destroyed) CallHook(b, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.awoken && b.enabled) CallHook(b, "OnDisable");
                if (b is MonoBehaviour mb) StopCoroutines(mb);
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.Coroutines) c.done = true;
            mb.Coroutines.Clear();
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[key] = found;
        }

        internal static void CallHook(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m != null) Call(c, m, args.Length == 0 ? null : args);
        }

        /// <summary>Sends a message to every script on the object, disabled ones too.</summary>
        internal static void CallScripts(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) CallHook(mb, name, arg);
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                MethodBase site = inner.TargetSite;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " (" + (site?.DeclaringType?.Name ?? m.DeclaringType?.Name) + "." + (site?.Name ?? m.Name) + ")");
            }
        }

        static void RunInvokes()
        {
            var due = new List<(MonoBehaviour mb, string method, double at)>();
            foreach (MonoBehaviour mb in Scripts())
            {
                foreach (var inv in mb.Invokes.Where(i => i.due <= Time.timeAsDouble).ToList())
                {
                    mb.Invokes.Remove(inv);
                    due.Add((mb, inv.method, inv.due));
                }
            }
            foreach (var (mb, method, _) in due.OrderBy(d => d.at))
            {
                if (mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                else Call(mb, m, null);
            }
        }

        static void RunCoroutines()
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                foreach (Coroutine c in mb.Coroutines.ToList())
                {
                    if (c.done || mb.destroyed || c.startFrame == Time.frameCount) continue;
                    if (c.resumeAt > Time.timeAsDouble || (c.inner != null && !c.inner.done)) continue;
                    if (c.until != null)
                    {
                        bool ready;
                        try { ready = c.until(); }
                        catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); ready = false; }
                        if (!ready) continue;
                    }
                    Advance(c);
                }
            }
        }

        internal static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + e.TargetSite?.DeclaringType?.Name + "." + e.TargetSite?.Name + ")");
                more = false;
            }
            c.resumeAt = 0;
            c.until = null;
            c.inner = null;
            if (!more)
            {
                c.done = true;
                c.owner.Coroutines.Remove(c);
                return;
            }
            switch (c.routine.Current)
            {
                case WaitForSeconds w: c.resumeAt = Time.timeAsDouble + w.seconds; break;
                case WaitUntil u: c.until = u.predicate; break;
                case Coroutine inner: c.inner = inner; break;
                case IEnumerator nested: c.inner = c.owner.StartCoroutine(nested); break;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.timeAsDouble + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.due <= Time.timeAsDouble).ToList();
            foreach (var d in due) destroyQueue.Remove(d);
            foreach (var (obj, _) in due)
            {
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    if (go.activeInHierarchy) go.transform.ForEachSelfAndChildren(t => { if (t.gameObject.activeInHierarchy) Deactivate(t.gameObject); });
                    go.transform.parent?.children.Remove(go.transform);
                    // A destroyed object gets OnDisable through Deactivate but never OnDestroy,
                    // which Unity calls; a destroyed component below also gets no OnDestroy.
                    MarkDestroyed(go);
                }
                else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
                else if (obj is Component c)
                {
                    if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy) CallHook(b, "OnDisable");
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.transform.ForEachSelfAndChildren(t =>
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
                objects.Remove(t.gameObject);
            });
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // JoystickButtonN (any joystick) is down whenever Joystick1ButtonN is.
        static KeyCode Joystick1(KeyCode key) =>
            key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19 ? key + (KeyCode.Joystick1Button0 - KeyCode.JoystickButton0) : key;

        public static bool GetKeyDown(KeyCode key) => down.Contains(Joystick1(key));
        public static bool GetKey(KeyCode key) => held.Contains(Joystick1(key));
        /// <summary>
        /// An axis the host never set gives 0 here, unlike Unity, which throws for an axis not set
        /// up in the Input Manager. Neither getter smooths, whereas Unity's GetAxis eases toward
        /// the input.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool anyKeyDown => down.Count > 0;

        /// <summary>Host: the key is down for the next frame only.</summary>
        public static void Press(KeyCode key)
        {
            Hold(key);
            releaseAfterFrame.Add(key);
        }

        /// <summary>Host: the key goes down and stays held until Release.</summary>
        public static void Hold(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);

        /// <summary>Host: a named axis keeps this value until changed.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Host: lets go of every key and axis.</summary>
        public static void ResetAll()
        {
            held.Clear();
            down.Clear();
            releaseAfterFrame.Clear();
            axes.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            held.ExceptWith(releaseAfterFrame);
            releaseAfterFrame.Clear();
        }
    }

    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Engine.Log.Add(Text(message));
        public static void LogWarning(object message) => Engine.Log.Add("Warning: " + Text(message));
        public static void LogError(object message) => Engine.Log.Add("Error: " + Text(message));
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends when it sees it.</summary>
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class PlayerPrefs
    {
        static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "stand-in", "PlayerPrefs.txt");
        static Dictionary<string, string> values;

        /// <summary>Where the values are kept between runs (tests point it at a temporary file).</summary>
        public static string FilePath
        {
            get => path;
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] kv = line.Split('\t', 2);
                        if (kv.Length == 2) values[kv[0]] = kv[1];
                    }
                return values;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            File.WriteAllLines(path, Values.Select(kv => kv.Key + "\t" + kv.Value));
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
            // Each set writes the whole file at once, unlike Unity, which keeps values in memory
            // until PlayerPrefs.Save or quit.
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
            Write();
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
