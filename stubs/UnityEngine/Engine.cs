// Stand-in for the Unity player loop: the frame, the lifecycle messages, coroutines, scene loading,
// time and input. Unity can't run here; the start program drives this through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The player loop that the start program runs: scenes, frames and buttons.</summary>
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        /// <summary>The root objects of the loaded scenes, those kept across loads included.</summary>
        public static IReadOnlyList<GameObject> Roots => roots;
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int suspended, frame;
        internal static float fixedClock;
        internal static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
        internal static int? sceneToLoad;
        public static readonly List<Action> sceneBuilders = new List<Action>();
        /// <summary>The project's Script Execution Order: lower runs first, a type not listed runs at 0.</summary>
        public static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        public static readonly List<string> errors = new List<string>();
        public static bool quit;

        /// <summary>Starts a fresh world: no objects, no scenes, time and input at rest.</summary>
        public static void Reset()
        {
            roots.Clear(); toDestroy.Clear(); coroutines.Clear(); held.Clear(); down.Clear(); errors.Clear();
            sceneBuilders.Clear(); executionOrder.Clear(); sceneToLoad = null; suspended = 0; frame = 0; fixedClock = 0; quit = false;
            Time.Reset(); SceneManager.Reset(); Physics.Reset();
        }

        /// <summary>Marks an object built in a scene builder as a prefab: kept out of the scene, it only serves Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go) { roots.Remove(go); go.isPrefab = true; return go; }

        public static void Press(string button) { if (held.Add(button)) down.Add(button); }
        public static void Release(string button) { held.Remove(button); }

        /// <summary>Loads a scene at once, as the player does with scene 0 at start.</summary>
        public static void LoadScene(int index) { sceneToLoad = index; FinishFrame(); }

        internal static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList()) foreach (var d in Walk(c.gameObject)) yield return d;
        }
        internal static IEnumerable<GameObject> AllObjects() => roots.ToList().Where(r => !r.destroyed).SelectMany(Walk);

        /// <summary>Runs Awake and OnEnable, or OnDisable, wherever an object's state changed.</summary>
        internal static void Refresh(GameObject g)
        {
            if (suspended > 0 || g.destroyed) return;
            bool active = g.activeInHierarchy;
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (active) Wake(mb);
                else
                {
                    mb.StopAllCoroutines();
                    if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                }
                if (g.activeInHierarchy != active) return;
            }
            foreach (var child in g.transform.children.ToList()) Refresh(child.gameObject);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.ownEnabled && !mb.live && mb.gameObject.activeInHierarchy) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!mb.ownEnabled && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        // The behaviours of active objects, in execution order, then hierarchy order.
        static List<MonoBehaviour> ActiveBehaviours() => AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
            .OrderBy(m => executionOrder.TryGetValue(m.GetType(), out var order) ? order : 0).ToList();

        // Unity's serializer never leaves a public array or string null.
        internal static void FillNulls(Component c)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType == typeof(string)) f.SetValue(c, "");
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name, whatever its access, as Unity does.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return;
            Guard(() => m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in Unity.</summary>
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                errors.Add(e.ToString());
                Console.Error.WriteLine(e);
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours() => ActiveBehaviours().Where(m => m.live).ToList();

        static void Each(List<MonoBehaviour> list, string message)
        {
            foreach (var mb in list)
                if (mb.live && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        static void StartNew()
        {
            foreach (var mb in LiveBehaviours())
                if (!mb.started && mb.live) { mb.started = true; Call(mb, "Start"); }
        }

        /// <summary>One frame of 1/60 s of real time.</summary>
        public static void Step()
        {
            frame++;
            // Every frame here lasts exactly 1/60 s of unscaled time, unlike Unity, where the
            // frame time follows real time.
            Time.unscaledDeltaTime = 1f / 60f;
            Time.unscaledTime += Time.unscaledDeltaTime;
            float scaled = Time.unscaledDeltaTime * Time.timeScale;
            StartNew();
            fixedClock += scaled;
            while (Time.fixedDeltaTime > 0 && fixedClock >= Time.fixedDeltaTime)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Physics.FlyParticles();
                Each(LiveBehaviours(), "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                StartNew();
            }
            Time.time += scaled;
            Time.timeSinceLevelLoad = Time.time - Time.levelStart;
            Time.deltaTime = scaled;
            Each(LiveBehaviours(), "Update");
            RunCoroutines(false);
            Each(LiveBehaviours(), "LateUpdate");
            RunCoroutines(true);
            down.Clear();
            FinishFrame();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && (c.queuedFrame >= frame || (c.wait is WaitForSeconds && Time.time < c.resumeAt))) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more || c.done) { c.done = true; coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            c.queuedFrame = frame;
            if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            if (!coroutines.Contains(c)) coroutines.Add(c);
        }

        /// <summary>Destroys what was marked this frame, then loads a scene that was asked for.</summary>
        static void FinishFrame()
        {
            DestroyMarked();
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                foreach (var r in roots.ToList()) if (!r.keptOnLoad) DestroyNow(r);
                suspended++;
                sceneBuilders[index]();
                suspended--;
                SceneManager.active = new Scene { buildIndex = index };
                Time.levelStart = Time.time; Time.timeSinceLevelLoad = 0;
                foreach (var mb in ActiveBehaviours())
                    if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
                SceneManager.RaiseLoaded();
                DestroyMarked();
            }
        }

        static void DestroyMarked()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList(); toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        // OnDisable runs for the whole tree, then OnDestroy, and only then is anything gone.
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var parts = o is GameObject g ? Walk(g).SelectMany(d => d.components).ToList() : new List<Component> { (Component)o };
            foreach (var mb in parts.OfType<MonoBehaviour>().Where(m => m.live)) { mb.live = false; Call(mb, "OnDisable"); }
            foreach (var mb in parts.OfType<MonoBehaviour>().Where(m => m.awoken)) Call(mb, "OnDestroy");
            foreach (var c in parts)
            {
                c.destroyed = true;
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            if (o is GameObject root)
            {
                foreach (var d in Walk(root).ToList()) d.destroyed = true;
                if (root.transform.parent is null) roots.Remove(root); else root.transform.parent.children.Remove(root.transform);
            }
            else if (o is Component c && !(c is Transform)) c.gameObject.components.Remove(c);
        }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime, timeSinceLevelLoad;
        public static float timeScale = 1, fixedDeltaTime = 0.02f;
        internal static float levelStart;
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = levelStart = 0;
            timeScale = 1; fixedDeltaTime = 0.02f;
        }
    }

    public static class Input
    {
        /// <summary>
        /// Any name counts as a button here, pressed only through Engine.Press, with no Input
        /// Manager list to check against.
        /// </summary>
        public static bool GetButton(string name) => Engine.held.Contains(name);
        public static bool GetButtonDown(string name) => Engine.down.Contains(name);
        /// <summary>
        /// True only while a named button is held through Engine.Press, whereas Unity's anyKey also
        /// counts any keyboard key or mouse button.
        /// </summary>
        public static bool anyKey => Engine.held.Count > 0;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor { public static CursorLockMode lockState; }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Only sets a flag that ends the command loop and any remaining frames of a wait, whereas
        /// Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    public struct Resolution { public int refreshRate; }
    /// <summary>
    /// Always reports 60, unlike Unity, which reports the display's actual refresh rate.
    /// </summary>
    public static class Screen { public static Resolution currentResolution => new Resolution { refreshRate = 60 }; }

    public enum ShadowQuality { Disable, HardOnly, All }
    public static class QualitySettings
    {
        public static int maxQueuedFrames;
        public static ShadowQuality shadows = ShadowQuality.All;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, the same stream the commands print to, rather than to
        /// Unity's log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class GL { public static bool invertCulling; }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        /// <summary>
        /// Draws nothing here, whereas in Unity it draws in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex { get; internal set; } }
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => Engine.sceneBuilders.Count;
        public static Scene GetActiveScene() => active;
        /// <summary>The load happens at the end of this frame.</summary>
        public static void LoadSceneAsync(int index) { Engine.sceneToLoad = index; }
        internal static void RaiseLoaded() { Engine.Guard(() => sceneLoaded?.Invoke(active, LoadSceneMode.Single)); }
        internal static void Reset() { sceneLoaded = null; active = default; }
    }
}
