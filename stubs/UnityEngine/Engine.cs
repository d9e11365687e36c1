// A plain stand-in for Unity's engine: the frame loop that the host steps, and the engine's
// static services (time, input, cursor, screen, console, preferences, quality, scenes).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs what Unity's player loop would: Awake/OnEnable, Start, FixedUpdate with physics,
    /// Update, nav agents, coroutines, OnGUI, network sync, then destroys and scene loads.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static bool building;
        internal static int frameCount;
        internal static float realTime;
        internal static string pendingScene;
        static float fixedTime;

        /// <summary>Set by Application.Quit; the host's loop ends.</summary>
        public static bool quit;

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            frameCount = 0;
            realTime = fixedTime = Time.time = 0f;
            Time.timeScale = 1f;
            pendingScene = null;
            quit = false;
            Input.Reset();
            PlayerPrefs.prefs.Clear();
            QualitySettings.level = 0;
            Random.rng = new System.Random(0);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            NetworkServer.Shutdown();
            NetworkMatch.service.Clear();
        }

        /// <summary>Marks a built object as a prefab: a template that never runs.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.asset = true;
            return go;
        }

        /// <summary>Unloads every object not kept by DontDestroyOnLoad and builds the scene.</summary>
        public static void Load(string scene)
        {
            Action build;
            if (!SceneManager.builders.TryGetValue(scene, out build))
            {
                Debug.Log("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            SceneManager.active = scene;
            building = true;
            build();
            building = false;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Awaken(go);
        }

        public static void Frame()
        {
            frameCount++;
            realTime += 1f / 60f;
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // Inside FixedUpdate, deltaTime is the fixed step, as in Unity.
            float frameTime = Time.deltaTime;
            fixedTime += frameTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = frameTime;
            Each("Update");
            NavMeshAgent.Walk();
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame < frameCount && Time.time >= c.wakeAt) c.Step();
            coroutines.RemoveAll(c => c.done);
            GUI.drawn.Clear();
            Each("OnGUI");
            NetworkServer.Sync();
            foreach (KeyValuePair<Object, float> pair in destroyQueue.ToArray())
                if (Time.time >= pair.Value)
                {
                    destroyQueue.Remove(pair);
                    DestroyNow(pair.Key);
                }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
            Input.down.Clear();
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, message);
        }

        /// <summary>Sends a message to every live script, as Unity's SendMessage-style callbacks.</summary>
        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
                if (b.isActiveAndEnabled && !b.destroyed) Call(b, message, arg);
        }

        /// <summary>Calls a script's message by name, private or inherited, as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(b.GetType(), name);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name);
                messages[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, b, name);
            }
        }

        internal static void Report(Exception e, MonoBehaviour b, string where)
        {
            string trace = (e.StackTrace ?? string.Empty).Trim();
            int end = trace.IndexOf('\n');
            Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + e.GetType().Name + ": " + e.Message + "\n  "
                + (end < 0 ? trace : trace.Substring(0, end).Trim()) + " (" + b.GetType().Name + "." + where + ")");
        }

        /// <summary>Sends OnEnable or OnDisable when a behaviour starts or stops counting as enabled.</summary>
        internal static void Refresh(Behaviour b)
        {
            bool want = b.awoken && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed;
            if (want == b.live) return;
            b.live = want;
            if (b is MonoBehaviour) Call((MonoBehaviour)b, want ? "OnEnable" : "OnDisable");
        }

        /// <summary>Awake (once) and OnEnable for an object that is active in the scene, and its children.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    if (c is MonoBehaviour) Call((MonoBehaviour)c, "Awake");
                }
                if (c is Behaviour) Refresh((Behaviour)c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        /// <summary>OnDisable for an object that went inactive, and its children; their coroutines stop.</summary>
        internal static void Sleep(GameObject go)
        {
            Disable(go);
            foreach (Coroutine c in coroutines)
                if ((object)c.owner.gameObject != null && !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour) Refresh((Behaviour)c);
            foreach (Transform child in go.transform.children.ToArray()) Disable(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
                Sleep(go);
                objects.Remove(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                return;
            }
            Component component = (Component)o;
            component.destroyed = true;
            if (component is Behaviour) Refresh((Behaviour)component);
            component.gameObject.components.Remove(component);
            if (component is MonoBehaviour) ((MonoBehaviour)component).StopAllCoroutines();
        }

        /// <summary>
        /// Copies an object's whole hierarchy with each component's field values; references to
        /// objects inside the original point at their copies. Nothing runs until Awaken.
        /// </summary>
        internal static GameObject Clone(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            bool wasBuilding = building;
            building = true;
            GameObject root = CloneTree(source, null, map);
            building = wasBuilding;
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            }
            return root;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelf0 = source.activeSelf0;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped)) return mapped;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            System.Collections.IList list = value as System.Collections.IList;
            if (list != null && value.GetType().IsGenericType)
            {
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode { None, Return, Escape, Space, Mouse0, Mouse1, Mouse2 }

    /// <summary>The device stand-in: the host presses keys for one frame and holds axes.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void Reset()
        {
            down.Clear();
            axes.Clear();
        }

        /// <summary>Host: a KeyCode name, or the button names Fire1 and Jump, down for the next frame.</summary>
        public static void Press(string key)
        {
            down.Add(Key(key));
        }

        /// <summary>Host: holds an axis at a value until it is set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        static KeyCode Key(string name)
        {
            if (name == "Fire1") return KeyCode.Mouse0;
            if (name == "Jump") return KeyCode.Space;
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetButton(string buttonName) { return down.Contains(Key(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(Key(buttonName)); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + message);
        }

        public static void LogWarning(object message) { Log("Warning: " + message); }

        /// <summary>Nothing is drawn here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Application
    {
        public static void Quit() { Engine.quit = true; }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, float> prefs = new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value) { prefs[key] = value; }
    }

    public static class QualitySettings
    {
        internal static int level;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Resources
    {
        /// <summary>Every loaded component of the type, inactive ones too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects)
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed) found.Add((T)(object)c);
            return found.ToArray();
        }
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random(0);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        /// <summary>Both bounds are included.</summary>
        public static float Range(float min, float max) { return min + rng.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min); }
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
        /// <summary>Host: one builder a scene, run when the scene loads.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string active;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }
    }
}
