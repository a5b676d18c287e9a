// Stands in for the Unity engine (part 4: the player loop). UnityPlayer is not Unity API: the start and the tests
// drive the loop through it (frames, time, scenes, paths), as Unity's player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        // Unscaled seconds one frame lasts.
        public static float FrameTime { get; set; } = 0.02f;
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityPlayer", "persistent");
        // Set once Application.Quit was called; Run stops there.
        public static bool QuitRequested { get; internal set; }

        internal static double time, unscaledTime, fixedTime;
        internal static float timeScale = 1f, deltaTime, unscaledDeltaTime;
        internal static int frameCount;
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static Scene activeScene = new Scene(-1, "");
        static int pendingScene = -1;

        internal class Invocation { public MonoBehaviour owner; public string method; public double at; }
        // Seconds given as float, read as the decimal the caller wrote (0.1f is 0.1), so steps add up exactly.
        internal static double D(float seconds) => (double)(decimal)seconds;

        // SceneManager.LoadScene(name) and LoadScene(buildIndex) call build; build indices follow the order of registration.
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        // A scene object as a scene load makes it: the component's serialized fields (set by serialize, through
        // SetField for private ones) are in place before Awake and OnEnable.
        public static T SceneObject<T>(string name, Action<T> serialize = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            serialize?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        public static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            pendingScene = index;
        }
        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (var g in gameObjects.Where(g => g.transform.parent is null && !g.keepOnLoad).ToArray()) DestroyNow(g);
            var old = activeScene;
            activeScene = new Scene(index, scenes[index].name);
            scenes[index].build();
            SceneManager.RaiseLoaded(old, activeScene);
        }

        public static void Run(float seconds)
        {
            double end = unscaledTime + D(seconds) - 1e-9;
            while (unscaledTime < end && !QuitRequested) Frame();
        }

        public static void Frame()
        {
            if (pendingScene >= 0) LoadPendingScene();
            frameCount++;
            // Every frame lasts exactly FrameTime unscaled seconds, unlike Unity, where it follows
            // the real time a frame took.
            unscaledDeltaTime = FrameTime;
            deltaTime = FrameTime * timeScale;
            unscaledTime += D(FrameTime);
            double target = time + D(FrameTime) * D(timeScale), fixedStep = D(Time.fixedDeltaTime);
            time = target;

            foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }

            float frameDelta = deltaTime;
            deltaTime = Time.fixedDeltaTime;
            // Fixed steps catch up with the scaled time without any limit, unlike Unity, which
            // caps a frame's catch-up at Time.maximumDeltaTime; with timeScale 10 and the default
            // 0.02 times, target grows by 0.2 a frame, so each frame runs 10 FixedUpdate rounds.
            while (fixedTime + fixedStep <= target + 1e-9)
            {
                fixedTime += fixedStep;
                time = fixedTime;
                foreach (var b in Live()) if (b.started) Call(b, "FixedUpdate");
            }
            deltaTime = frameDelta;
            time = target;

            foreach (var b in Live()) if (b.started) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.at <= time + 1e-9).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
            RunCoroutines();
            foreach (var b in Live()) if (b.started) Call(b, "LateUpdate");
            foreach (var b in Live()) if (b.started && b.gameObject.GetComponent<Camera>() is Camera c && c.enabled) Call(b, "OnPostRender");
            // Called once per frame, whereas Unity calls OnGUI several times a frame, once per GUI
            // event such as layout and repaint.
            foreach (var b in Live()) if (b.started) Call(b, "OnGUI");

            foreach (var d in pendingDestroys.Where(d => d.at <= time + 1e-9).ToArray())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static IEnumerable<Behaviour> Live() => behaviours.ToArray().Where(b => b.live);

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.owner && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done || !c.owner);
        }

        // Destroys every object and sets the player back to its first state (for tests).
        public static void Reset()
        {
            foreach (var g in gameObjects.Where(g => g.transform.parent is null).ToArray()) DestroyNow(g);
            gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear();
            scenes.Clear();
            time = unscaledTime = fixedTime = 0; timeScale = 1f; FrameTime = Time.fixedDeltaTime = 0.02f; deltaTime = unscaledDeltaTime = 0; frameCount = 0;
            pendingScene = -1; activeScene = new Scene(-1, ""); QuitRequested = false;
            SceneManager.ClearHandlers();
            PlayerPrefs.Clear();
        }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            foreach (var g in gameObjects.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        internal static void Register(Component c)
        {
            if (c is not Behaviour b) return;
            behaviours.Add(b);
            Refresh(b);
        }

        // Brings every behaviour under the object in line with its active state (Awake, OnEnable, OnDisable).
        internal static void Activate(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var t in go.transform.children.ToArray()) Activate(t.gameObject);
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || b.gameObject.destroyed) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed) return;
            }
            bool live = b.gameObject.activeInHierarchy && b.enabledFlag;
            if (live == b.live) return;
            b.live = live;
            if (!live && !b.gameObject.activeInHierarchy && b is MonoBehaviour m) m.StopAllCoroutines();
            Call(b, live ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var c in go.components.ToArray()) if (c is not Transform) DestroyNow(c);
                foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.destroyed = go.destroyed = true;
                gameObjects.Remove(go);
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is Behaviour b)
            {
                if (b.live) { b.live = false; Call(b, "OnDisable"); }
                if (b is MonoBehaviour m) { m.StopAllCoroutines(); m.CancelInvoke(); }
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            obj.destroyed = true;
            (obj as Component)?.gameObject.components.Remove((Component)obj);
        }

        // Message methods are found by name on the class and its bases, at any access level, as Unity does.
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }
        internal static void Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m != null) Call(c, m, null);
        }
        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(c, args);
                // Any message returning an IEnumerator, Update included, is started as a
                // coroutine; Unity allows this only for Start and a few event messages.
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Points the clone's references into the original's hierarchy at their clones; events start empty.
        internal static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                    else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                    else if (v is IList src && (f.FieldType.IsArray ? typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())
                             : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0])))
                    {
                        var copy = f.FieldType.IsArray ? (IList)Array.CreateInstance(f.FieldType.GetElementType(), src.Count) : (IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < src.Count; i++)
                        {
                            var e = src[i] is Object so && map.TryGetValue(so, out var sn) ? sn : src[i];
                            if (copy.IsFixedSize) copy[i] = e; else copy.Add(e);
                        }
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
