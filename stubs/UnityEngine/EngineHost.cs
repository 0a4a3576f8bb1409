// Not the engine's API: the host-facing side of the engine stand-in. It keeps every live object,
// calls the scripts' message methods as the engine would, runs frames, coroutines, Invoke and
// scene loads, and lets a host (the example, a test) step frames, reset between runs, set input
// and settings, and build objects from prefab JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        #region Settings

        public static float FrameTime = 1f / 30f;
        public static string PersistentDataPath;
        public static RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        public static bool EchoLog = true;

        #endregion

        public static bool HasQuit { get; private set; }
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch clock = new Stopwatch();
        private static string pendingScene;
        internal static string activeScene;
        internal static int frame;

        static EngineHost() { Reset(); }

        public static void Reset(string firstScene = "Start")
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            components.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            pendingOperations.Clear();
            pendingScene = null;
            activeScene = firstScene;
            frame = 0;
            HasQuit = false;
            Log.Clear();
            Errors.Clear();
            FrameTime = 1f / 30f;
            Platform = RuntimePlatform.WindowsEditor;
            ScreenWidth = 1280;
            ScreenHeight = 720;
            // Each reset picks a new folder under the temp path, so saved files do not carry over
            // between runs, unlike Unity's persistent data path, which stays the same for an
            // application.
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Physics.Reset();
            AudioListener.volume = 1f;
            SceneManager.Reset();
            clock.Restart();
        }

        public static float RealTime { get { return (float)clock.Elapsed.TotalSeconds; } }

        #region Frames

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !HasQuit; i++) StepFrame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (condition()) return true;
                StepFrame();
            }
            return condition();
        }

        private static void StepFrame()
        {
            frame++;
            Time.BeginFrame(FrameTime);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && Ready(mb))
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            }
            if (Time.timeScale > 0)
            {
                // Unlike Unity, which runs FixedUpdate on a fixed timestep zero or more times per
                // frame, this runs it once per frame with the frame's scaled deltaTime and skips
                // it while timeScale is zero.
                Broadcast("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Component c in components.ToArray())
            {
                if (c is IAnimated && !c.destroyed && c.gameObject.activeInHierarchy) ((IAnimated)c).Tick();
            }
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Input.EndFrame();
            RunCoroutines(true);
            foreach (Object obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();
            if (pendingScene != null) LoadScene();
        }

        private static bool Ready(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && Ready(mb)) Message(mb, message);
            }
        }

        private static void SendToAll(string message, object value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Ready(mb)) Message(mb, message, value, true);
            }
        }

        public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

        internal static void Quit()
        {
            // Unlike Unity, quitting does not end the process: it sends OnApplicationQuit to ready
            // behaviours and sets HasQuit, which stops Step and RunUntil from running more frames.
            SendToAll("OnApplicationQuit", null);
            HasQuit = true;
        }

        #endregion

        #region Objects

        public static GameObject Build(string json) { return Spawn(Prefabs.Build(json)); }

        internal static GameObject Spawn(GameObject asset)
        {
            foreach (Transform t in asset.GetComponentsInChildren<Transform>(true))
            {
                GameObject go = t.gameObject;
                go.isAsset = false;
                Register(go);
                foreach (Component c in go.components) RegisterOnly(c);
            }
            if (asset.activeInHierarchy) ActivateTree(asset);
            return asset;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Register(Component c)
        {
            RegisterOnly(c);
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        private static void RegisterOnly(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
        }

        internal static IEnumerable<GameObject> Objects() { return objects.ToArray(); }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (Component c in components.ToArray())
            {
                if (c is T && !c.destroyed && c.gameObject.activeInHierarchy) yield return (T)c;
            }
        }

        internal static IEnumerable<T> All<T>() where T : Component
        {
            foreach (Component c in components.ToArray())
            {
                if (c is T && !c.destroyed) yield return (T)c;
            }
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy) return c;
            }
            return null;
        }

        private static void Awaken(Component c)
        {
            c.awoken = true;
            Message(c, "Awake");
            if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed && c.gameObject.activeInHierarchy && !c.enableCalled)
            {
                c.enableCalled = true;
                Message(c, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || go.destroyed) return;
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive) ActivateTree(go);
            if (wasActive && !isActive) DeactivateTree(go);
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.destroyed) continue;
                if (!c.awoken) Awaken(c);
                else if (c is Behaviour && ((Behaviour)c).enabled && !c.enableCalled)
                {
                    c.enableCalled = true;
                    Message(c, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) ActivateTree(child.gameObject);
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
            }
        }

        private static void Disable(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Message(c, "OnDisable");
            }
            if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.isAsset || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                Message(b, "OnEnable");
            }
            else if (!b.enabled && b.enableCalled)
            {
                b.enableCalled = false;
                Message(b, "OnDisable");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.isAsset) MarkDestroyed(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go == null)
            {
                Component c = (Component)obj;
                Disable(c);
                if (c.awoken) Message(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Unregister(c);
                return;
            }
            if (go.activeInHierarchy) DeactivateTree(go);
            DestroyTree(go);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken) Message(c, "OnDestroy");
                Unregister(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void Unregister(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour)
            {
                behaviours.Remove((MonoBehaviour)c);
                StopCoroutines((MonoBehaviour)c, co => true);
                CancelInvoke((MonoBehaviour)c, null);
            }
        }

        private static void MarkDestroyed(Object obj)
        {
            obj.destroyed = true;
            GameObject go = obj as GameObject;
            if ((object)go == null) return;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        #endregion

        #region Messages

        internal static object Message(Component c, string name, object value = null, bool hasValue = false)
        {
            if (!(c is MonoBehaviour)) return null;
            object result = Call(c, name, value, hasValue);
            if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
            return result;
        }

        internal static object Call(Component c, string name, object value, bool hasValue)
        {
            MethodInfo method = FindMethod(c.GetType(), name, hasValue);
            if (method == null) return null;
            try
            {
                // As in Unity, an exception thrown inside a message method is logged and the frame
                // goes on; here it is also kept in Errors for the host to inspect.
                return method.Invoke(c, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, bool hasValue)
        {
            string key = type.FullName + ":" + name + ":" + hasValue;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == 0 || (hasValue && count == 1)) && (found == null || count == 1)) found = m;
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Write("Exception: " + e);
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }

        #endregion

        #region Invoke and coroutines

        internal static void Invoke(MonoBehaviour mb, string name, float delay)
        {
            invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(mb, new KeyValuePair<string, float>(name, Time.time + delay)));
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.Key == mb && (name == null || i.Value.Key == name));
        }

        private static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (entry.Value.Value <= Time.time && invokes.Remove(entry) && !entry.Key.destroyed)
                {
                    Message(entry.Key, entry.Value.Key);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && match(co)) co.done = true;
            }
        }

        private static void Advance(Coroutine co)
        {
            co.lastFrame = frame;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                return;
            }
            object current = co.routine.Current;
            co.waitingOn = current;
            if (current is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
            else if (current is IEnumerator) co.waitingOn = StartCoroutine(co.owner, (IEnumerator)current) ?? new Coroutine { done = true };
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object waiting = co.waitingOn;
            if (waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.lastFrame == frame) return false;
            if (waiting is WaitForSeconds) return Time.time >= co.resumeAt;
            if (waiting is Coroutine) return ((Coroutine)waiting).done;
            if (waiting is AsyncOperation) return ((AsyncOperation)waiting).isDone;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && IsReady(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        #endregion

        #region Scenes

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            if (operation != null) pendingOperations.Add(operation);
        }

        private static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            }
            activeScene = name;
            Time.timeSinceLevelLoad = 0;
            SceneManager.RaiseLoaded(name);
            // A load finishes in one step at the end of the frame that requested it, so each
            // waiting AsyncOperation goes straight from not done to done, without the gradual
            // loading Unity performs.
            foreach (AsyncOperation operation in pendingOperations) operation.isDone = true;
            pendingOperations.Clear();
        }

        #endregion
    }

    internal interface IAnimated
    {
        void Tick();
    }
}
