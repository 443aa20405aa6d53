// Stand-in for the Unity engine's runtime services: time, input the host sets, PlayerPrefs,
// screen and quality settings, scenes, the log, audio (no sound is made), events, VR settings,
// text meshes, animators and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset() { time = 0f; deltaTime = EngineHost.FrameTime; timeScale = 1f; }
    }

    public enum KeyCode { None, Return, LeftAlt, RightAlt }

    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysLastFrame = new HashSet<KeyCode>();
        static string[] s_joysticks = new string[0];

        /// <summary>Host side: an axis as the device reports it; unset axes read 0.</summary>
        public static void SetAxis(string name, float value) { s_axes[name] = value; }
        public static void SetKey(KeyCode key, bool down) { if (down) s_keys.Add(key); else s_keys.Remove(key); }
        public static void SetJoystickNames(params string[] names) { s_joysticks = names; }

        internal static void Reset() { s_axes.Clear(); s_keys.Clear(); s_keysLastFrame.Clear(); s_joysticks = new string[0]; }
        internal static void EndFrame() { s_keysLastFrame.Clear(); s_keysLastFrame.UnionWith(s_keys); }

        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// GetAxisRaw returns exactly what GetAxis does here, whereas in Unity GetAxis is smoothed
        /// for keyboard axes and GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_keysLastFrame.Contains(key); }
        public static string[] GetJoystickNames() { return s_joysticks; }
    }

    /// <summary>
    /// Values live only in memory and only ints are kept, whereas Unity's PlayerPrefs persist to
    /// disk and also store floats and strings.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> s_ints = new Dictionary<string, int>();

        public static int GetInt(string key) { int v; return s_ints.TryGetValue(key, out v) ? v : 0; }
        public static void SetInt(string key, int value) { s_ints[key] = value; }
        public static void DeleteAll() { s_ints.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        internal static void Reset() { width = 1024; height = 768; fullScreen = false; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int s_level = 5;

        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static int GetQualityLevel() { return s_level; }
        /// <summary>
        /// applyExpensiveChanges is ignored in this stub.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(index, names.Length - 1)); }
    }

    public static class Application
    {
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            EngineHost.Log("application quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(message.ToString()); }
        public static void LogWarning(object message) { EngineHost.Log("warning: " + message); }
        public static void LogError(object message) { EngineHost.Log("error: " + message); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float m_startAt = -1f;
        float m_announceAt = -1f;

        public float volume = 1f;

        /// <summary>
        /// Unlike Unity, where isPlaying turns false once the clip ends, this stays true from the
        /// start time until Stop; Play and a due PlayDelayed only write a log line.
        /// </summary>
        public bool isPlaying { get { return m_startAt >= 0f && Time.time >= m_startAt; } }

        public void Play() { m_startAt = Time.time; EngineHost.Log("sound: " + name); }

        public void PlayDelayed(float delay) { m_startAt = m_announceAt = Time.time + delay; }

        public void Stop() { m_startAt = m_announceAt = -1f; }

        void Update()
        {
            if (m_announceAt < 0f || m_announceAt > Time.time) return;
            m_announceAt = -1f;
            EngineHost.Log("sound: " + name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            EngineHost.Log("sound: " + (clip == null ? "none" : clip.name) + " at " + position);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
        public int fontSize;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { m_bools[name] = value; }
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    /// <summary>
    /// The limits are discarded, while Unity's RangeAttribute keeps min and max as fields for the
    /// inspector.
    /// </summary>
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class DisallowMultipleComponent : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the end of the frame: the old scene's objects go and the
        /// host builds the named scene.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestScene(EngineHost.BuildScenes[sceneBuildIndex]); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in m_calls.ToArray()) call(); }
    }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static bool enabled;
    }
}
