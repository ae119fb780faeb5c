// Stand-in for the Unity engine, not the engine itself: time, input fed by the host, screen, scene
// loading, resources, logging and the immediate-mode GUI button.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Present only because older scripts alias it.</summary>
    public static class Random
    {
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get { return frameDelta; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }

        /// <summary>
        /// Every frame lasts exactly FrameTime here, unlike Unity, where the frame time is measured
        /// from the real clock.
        /// </summary>
        internal static void Advance(float frame) { frameDelta = frame; time += frame * timeScale; }
        internal static void Reset() { time = 0; timeScale = 1; frameDelta = EngineHost.FrameTime; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 480;
        public static int height { get; private set; } = 800;
        public static float dpi { get { return 0; } }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    /// <summary>
    /// Only Space is defined here, unlike Unity's KeyCode, which lists every key.
    /// </summary>
    public enum KeyCode { Space = 32 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The host feeds the state; each frame reads it as it stood at the frame's start.</summary>
    public static class Input
    {
        class Finger { public int id; public Vector2 position, last; public bool fresh = true, lifted; }

        static readonly List<Finger> fingers = new List<Finger>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static bool mouseHeld, mouseHeldBefore;
        static Touch[] frameTouches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return frameTouches; } }
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }
        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseHeldBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseHeldBefore; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }

        // The host's side.
        public static void SetMouse(bool pressed, Vector2 position) { mouseHeld = pressed; mousePosition = position; }
        public static void SetMouse(bool pressed) { mouseHeld = pressed; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) held.Add(key); else held.Remove(key); }
        public static void SetTouch(int fingerId, Vector2 position)
        {
            var finger = fingers.FirstOrDefault(f => f.id == fingerId && !f.lifted);
            if (finger == null) fingers.Add(finger = new Finger { id = fingerId, last = position });
            finger.position = position;
        }
        public static void LiftTouch(int fingerId) { foreach (var f in fingers.Where(f => f.id == fingerId)) f.lifted = true; }

        internal static void BeginFrame()
        {
            frameTouches = fingers.Select(f => new Touch
            {
                fingerId = f.id,
                position = f.position,
                phase = f.lifted ? TouchPhase.Ended : f.fresh ? TouchPhase.Began
                    : f.position.x != f.last.x || f.position.y != f.last.y ? TouchPhase.Moved : TouchPhase.Stationary
            }).ToArray();
        }

        internal static void EndFrame()
        {
            mouseHeldBefore = mouseHeld;
            heldBefore.Clear();
            heldBefore.UnionWith(held);
            fingers.RemoveAll(f => f.lifted);
            foreach (var f in fingers) { f.fresh = false; f.last = f.position; }
        }

        internal static void Reset()
        {
            fingers.Clear();
            held.Clear();
            heldBefore.Clear();
            mouseHeld = mouseHeldBefore = false;
            frameTouches = new Touch[0];
        }
    }

    public static class Application
    {
        public static void LoadLevel(int index) { EngineHost.LoadScene(index); }
    }

    /// <summary>Reads Resources/ beside the program: an image is a Sprite, a .prefab placeholder an empty prefab.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var found)) return found;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            Object asset = Path.GetExtension(file) == ".prefab"
                ? EngineHost.MakePrefab(new GameObject(Path.GetFileName(path)))
                : new Sprite { name = path };
            return loaded[path] = asset;
        }
    }

    public class Sprite : Object
    {
    }

    public static class GUI
    {
        /// <summary>True on the frame a mouse press lands in the rectangle, whose y counts from the top.</summary>
        public static bool Button(Rect position, string text)
        {
            Vector3 m = Input.mousePosition;
            // The text is ignored and nothing is drawn here, unlike Unity, which draws the button
            // with its label.
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the scene's objects go and the host's builder for the index runs.</summary>
        public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(sceneBuildIndex); }
    }
}
