// Stand-in for the Unity engine: its services (Application, Screen, PlayerPrefs, Debug, Input,
// Camera, GL, GUI, Animator) and the render types the scripts hold (Material, Texture2D, Sprite,
// SpriteRenderer, CanvasRenderer), with only the members that the scripts, the Player and the
// tests call. Nothing is drawn: GL counts its lines, GUI reports the taps that the Player feeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string bundleIdentifier = "com.example.canvas";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only prints the address, where Unity opens it in a browser or app.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
        public static void Quit() => EngineLoop.quit = true;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 96;
    }

    /// <summary>Kept in memory and, once Load names a file, in that file.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void Load(string path)
        {
            file = path;
            values.Clear();
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var pair = line.Split('\t');
                values[pair[0]] = pair[1];
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        /// <summary>
        /// Writes the whole file on every change, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }
        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
        static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => EngineLoop.touches.Length;
        public static Touch GetTouch(int index) => EngineLoop.touches[index];
        public static bool GetKeyDown(KeyCode key) => EngineLoop.keys.Contains(key);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Takes the first enabled Camera and ignores tags, where Unity takes the first enabled one
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled);
    }

    public static class GL
    {
        public const int LINES = 1;
        /// <summary>The lines drawn in the last frame.</summary>
        public static int lines;
        static int vertices;
        public static void Begin(int mode) => vertices = 0;
        public static void Vertex3(float x, float y, float z) => vertices++;
        public static void End() => lines += vertices / 2;
    }

    public static class GUI
    {
        /// <summary>
        /// Ignores position and returns true when EngineLoop.guiTap equals the text, where Unity
        /// reacts to a click inside the rect.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            EngineLoop.guiLabels.Add(text);
            return EngineLoop.guiTap == text;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Every state's clip lasts this long.</summary>
        public const float clipLength = 0.5f;
        public string state = "";
        float startTime;

        public void Play(string stateName)
        {
            state = stateName;
            startTime = EngineLoop.time;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { normalizedTime = (EngineLoop.time - startTime) / clipLength };
        public bool IsInTransition(int layerIndex) => false;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Material : Object
    {
        public bool SetPass(int pass) => true;
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture clamp to its edge.</summary>
        int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Keeps only the texture; rect, pivot and pixelsPerUnit are ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class CanvasRenderer : Component { }
}
