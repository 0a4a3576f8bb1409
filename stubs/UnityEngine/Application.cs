// Stand-in for the engine's Application, Time, Debug, Input, Screen, GUI, Gizmos, Profiler and
// SceneManager: state that the host sets or reads through EngineHost.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public enum KeyCode { LeftShift, X, Z }

    public static class Application
    {
        public static int targetFrameRate;

        public static RuntimePlatform platform { get { return EngineHost.Platform; } }

        public static string persistentDataPath { get { return Directory.CreateDirectory(EngineHost.PersistentDataPath).FullName; } }

        public static string loadedLevelName { get { return EngineHost.activeScene; } }

        public static void LoadLevel(string name) { EngineHost.RequestScene(name, null); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineHost.RequestScene(name, operation);
            return operation;
        }

        public static void OpenURL(string url) { EngineHost.Write("OpenURL " + url); }

        public static void Quit() { EngineHost.Quit(); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get { return EngineHost.RealTime; } }

        internal static void Reset()
        {
            timeScale = 1f;
            time = deltaTime = unscaledDeltaTime = timeSinceLevelLoad = 0f;
        }

        internal static void BeginFrame(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Write(Convert.ToString(message)); }

        public static void LogWarning(object message) { EngineHost.Write("Warning: " + message); }

        public static void LogError(object message) { EngineHost.Write("Error: " + message); }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view for the
        /// given duration; DrawRay below is empty in the same way.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        /// <summary>No key is held: the host plays through the UI.</summary>
        public static bool GetKey(KeyCode key) { return false; }

        /// <summary>
        /// Always false in this stub, unlike Unity, which answers true in the frame the key goes
        /// down; GetKey above likewise never reports a held key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }

        internal static void EndFrame()
        {
            GUI.clicked.Clear();
        }

        internal static void Reset()
        {
            GUI.clicked.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }

        public static int height { get { return EngineHost.ScreenHeight; } }
    }

    public static class GUI
    {
        internal static readonly HashSet<string> clicked = new HashSet<string>();

        public static Color color = Color.white;

        /// <summary>Answers true in the frame after the host clicked the button with this text.</summary>
        public static bool Button(Rect position, string text) { return clicked.Contains(text); }

        /// <summary>Not the engine's API: the host clicks the GUI button with this text in the next frame.</summary>
        public static void Click(string text) { clicked.Add(text); }
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// These draw nothing in this stub; in Unity the Gizmos calls draw shapes in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawRay(Vector3 from, Vector3 direction) { }

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Profiler
    {
        public static string logFile;
        public static bool enableBinaryLog;
        public static bool enabled;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }

        internal static void RaiseLoaded(string name)
        {
            if (sceneLoaded != null) sceneLoaded(new Scene { name = name }, LoadSceneMode.Single);
        }

        internal static void Reset() { sceneLoaded = null; }
    }
}
