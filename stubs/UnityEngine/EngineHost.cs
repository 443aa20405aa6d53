// Stand-in for the Unity engine's player loop: the one class through which the host program
// loads scenes, runs frames and sets what the devices report. Messages are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<(MonoBehaviour target, string method, float due)> s_invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Behaviour owner, IEnumerator routine)> s_coroutines = new List<(Behaviour, IEnumerator)>();
        static readonly List<(Object target, float due)> s_destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_loading;
        static string s_pendingScene;
        static float s_fixedAccumulator;

        /// <summary>Builds the named scene's objects; the host sets it.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Scene names by build index.</summary>
        public static string[] BuildScenes = new string[0];
        /// <summary>Sounds, log lines, scene loads and quit, in order, for the host to show.</summary>
        public static readonly List<string> Events = new List<string>();
        public static bool QuitRequested;
        public static int frameCount;
        public static string activeScene;

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) DestroyNow(go);
            s_objects.Clear(); s_invokes.Clear(); s_coroutines.Clear(); s_destroys.Clear();
            Events.Clear();
            QuitRequested = false;
            s_pendingScene = null;
            frameCount = 0;
            s_fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Screen.Reset();
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1, true);
            AudioListener.volume = 1f;
            Physics.Reset();
            Random.InitState(1);
        }

        public static void Log(string message) { Events.Add(message); }

        /// <summary>Makes an object that is an asset (a prefab), outside every scene.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.m_asset = true;
            return go;
        }

        /// <summary>Loads a scene now: the old scene's objects go, the builder makes the new
        /// ones, then each gets Awake and OnEnable as a loaded scene does.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in SceneObjects().ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_invokes.Clear(); s_coroutines.Clear(); s_destroys.Clear();
            activeScene = name;
            Log("scene loaded: " + name);
            s_loading = true;
            try { SceneBuilder(name); }
            finally { s_loading = false; }
            foreach (GameObject go in SceneObjects().ToArray()) if (go.transform.parent == null) Activate(go);
        }

        internal static void RequestScene(string name) { s_pendingScene = name; }

        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        public static void Frame()
        {
            frameCount++;
            RunStarts();
            // Every frame advances a fixed 0.02 seconds times timeScale, where Unity uses the
            // measured frame time.
            float dt = FrameTime * Time.timeScale;
            Time.deltaTime = Time.fixedDeltaTime;
            s_fixedAccumulator += dt;
            while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            Broadcast("Update");
            foreach (var co in s_coroutines.ToArray())
            {
                // A coroutine whose behaviour is disabled pauses here and resumes once it is
                // enabled again; in Unity, disabling only the behaviour lets the coroutine run on,
                // and deactivating the object stops it.
                if (!co.owner || !co.owner.isActiveAndEnabled) continue;
                // The yielded value is not looked at, so a routine steps once per frame whatever
                // it yields, where Unity waits on a yield instruction or a nested routine.
                if (!co.routine.MoveNext()) s_coroutines.Remove(co);
            }
            foreach (var inv in s_invokes.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ToArray())
            {
                s_invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method);
            }
            Broadcast("LateUpdate");
            // Cameras render in the order FindObjectsOfType gives, not sorted by depth as Unity
            // does.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>()) if (cam.enabled) cam.Render();
            foreach (var d in s_destroys.Where(d => d.due <= Time.time + 1e-5f).ToArray())
            {
                s_destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.EndFrame();
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene);
            }
        }

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return s_objects.Where(g => g.InScene); }

        static void RunStarts()
        {
            while (true)
            {
                var pending = Behaviours().Where(b => !b.m_started).ToArray();
                if (pending.Length == 0) return;
                foreach (Behaviour b in pending)
                {
                    if (b.m_started || !b || !b.isActiveAndEnabled) continue;
                    b.m_started = true;
                    object result = Call(b, "Start");
                    if (result is IEnumerator routine && routine.MoveNext()) s_coroutines.Add((b, routine));
                }
            }
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Behaviour>())
                .Where(b => b.enabled).ToArray();
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in Behaviours()) if (b && b.isActiveAndEnabled) Call(b, message);
        }

        /// <summary>Sends a message to every behaviour on the object, as the engine does for
        /// collisions and triggers.</summary>
        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToArray())
                if (b && b.isActiveAndEnabled) Call(b, message, argument);
        }

        internal static void Send(Behaviour b, string message) { Call(b, message); }

        internal static object Call(Component target, string message, params object[] args)
        {
            MethodInfo method = Method(target.GetType(), message, args.Length);
            if (method == null) return null;
            // As in the engine, a script's exception is logged and the frame goes on.
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Log("exception: " + e.InnerException.GetType().Name + " in " + target.GetType().Name + "." + message + ": " + e.InnerException.Message);
                return null;
            }
        }

        internal static MethodInfo Method(Type type, string name, int parameterCount)
        {
            if (s_methods.TryGetValue((type, name + parameterCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            s_methods[(type, name + parameterCount)] = found;
            return found;
        }

        /// <summary>Awake and OnEnable for every component of an object that is now active.</summary>
        internal static void Activate(GameObject go)
        {
            if (s_loading || !go.InScene || !go.activeInHierarchy) return;
            foreach (Component c in go.GetComponentsInChildren<Component>()) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (s_loading || !(c is Behaviour b)) return;
            if (!b.m_awake)
            {
                b.m_awake = true;
                Call(b, "Awake");
            }
            if (b && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Disabled(Behaviour b)
        {
            if (b.enabled && b.m_awake) Call(b, "OnDisable");
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) { s_invokes.Add((target, method, Time.time + delay)); }

        internal static void ScheduleDestroy(Object obj, float delay) { s_destroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                // No OnDestroy is sent here, unlike Unity, which sends OnDestroy to scripts it
                // destroys after they were awake.
                if (go.InScene && go.activeInHierarchy) foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>()) Disabled(b);
                foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_components) c.m_destroyed = true;
                if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && c.gameObject.InScene && c.gameObject.activeInHierarchy) Disabled(b);
                c.gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        /// <summary>Copies an object with its children and components; references into the copied
        /// hierarchy are pointed at the copies, as the engine's Instantiate does.</summary>
        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            bool loading = s_loading;
            s_loading = true;
            GameObject copy = CloneTree(source, parent, map);
            s_loading = loading;
            foreach (Component c in copy.GetComponentsInChildren<Component>(true))
            {
                if (c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Remap(f.GetValue(c), map));
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, isStatic = source.isStatic };
            copy.m_active = source.m_active;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.CloneShallow();
                cc.m_gameObject = copy;
                if (cc is Behaviour b) b.m_awake = b.m_started = false;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            // A List field is returned as it is, with its objects not pointed at the copies,
            // whereas Instantiate also remaps references inside serialized lists.
            if (value is Array array && !array.GetType().GetElementType().IsPrimitive)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
