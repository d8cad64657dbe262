// Stand-in for the Unity engine: time, input, application, settings, logging, assets, cameras,
// audio, particles, attributes and scene loading, each in plain form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Each frame is a fixed step set by targetFrameRate, or 1/30 s when that is not positive;
        /// Unity measures the real time between frames.
        /// </summary>
        public static float unscaledDeltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time => (float)s_Time;
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance()
        {
            s_Time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            timeScale = 1f;
            timeSinceLevelLoad = 0f;
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    /// <summary>
    /// Touches, mouse and keys, as the host sets them frame by frame.
    /// </summary>
    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static bool s_Mouse, s_MouseDown;

        public static Touch[] touches => s_Touches.ToArray();
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only the left button (0) is tracked; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        public static void SetTouch(int fingerId, Vector2 position)
        {
            RemoveTouch(fingerId);
            s_Touches.Add(new Touch { fingerId = fingerId, position = position });
        }

        public static void RemoveTouch(int fingerId) { s_Touches.RemoveAll(t => t.fingerId == fingerId); }

        /// <summary>
        /// Holds the left button down at the position (a press on the first frame, a drag after
        /// it), or lets it go.
        /// </summary>
        public static void SetMouse(bool pressed, Vector3 position)
        {
            s_MouseDown = pressed && !s_Mouse;
            s_Mouse = pressed;
            mousePosition = position;
        }

        public static void ReleaseKey(KeyCode key) { s_KeysUp.Add(key); }

        internal static void EndFrame()
        {
            s_MouseDown = false;
            s_KeysUp.Clear();
        }

        internal static void Reset()
        {
            s_Touches.Clear();
            s_Mouse = false;
            EndFrame();
        }
    }

    public enum KeyCode
    {
        None, Space, A, C, D, E, Q, S, W,
    }

    public static class Screen
    {
        /// <summary>
        /// This is a fixed value; Unity reports the device's dpi, or 0 when it is unknown.
        /// </summary>
        public static float dpi => 160f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is loaded from disk here, so there is nothing to unload.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// This is a fixed identifier; Unity reports the bundle identifier set for the build.
        /// </summary>
        public static string identifier => "com.example.helicopter";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// Sends OnApplicationQuit to every object and ends the run.
        /// </summary>
        public static void Quit()
        {
            if (Engine.IsQuitting)
                return;
            Engine.IsQuitting = true;
            Debug.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit");
        }
    }

    /// <summary>
    /// Kept in a JSON file in Application.persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
                return s_Values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        internal static void Reset() { s_Values = null; }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties and public fields here and skips private
        /// [SerializeField] fields; Unity's JsonUtility writes public and [SerializeField] fields
        /// but not properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// This only logs the clip's name and plays nothing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + clip.name); }
    }

    public class Renderer : Component { }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float aspect = 16f / 9f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        /// <summary>
        /// Camera space looks down -Z, so the world-to-local matrix is flipped on Z.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var flip = Matrix4x4.identity;
                flip.m22 = -1f;
                return flip * transform.worldToLocalMatrix;
            }
        }
    }

    public static class Shader
    {
        static readonly Dictionary<string, Matrix4x4> s_Matrices = new Dictionary<string, Matrix4x4>();

        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Matrices[name] = value; }
        public static Matrix4x4 GetGlobalMatrix(string name) { return s_Matrices.TryGetValue(name, out var value) ? value : Matrix4x4.identity; }
    }

    /// <summary>
    /// Alive for its duration after its object is activated.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        private double m_StartTime = double.NegativeInfinity;

        private void OnEnable() { m_StartTime = Time.s_Time; }

        public bool IsAlive() { return gameObject.activeInHierarchy && Time.s_Time - m_StartTime < duration; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_Types;
        public RequireComponent(params Type[] types) { m_Types = types; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.s_ActiveScene }; }

        /// <summary>
        /// Takes effect at the end of the frame, after any load asked for before it. An unknown scene
        /// logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.s_PendingScenes.Enqueue(sceneName);
        }
    }
}
