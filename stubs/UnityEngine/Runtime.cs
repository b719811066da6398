// Stand-in for the Unity engine: the player loop (messages, coroutines, Invoke, deferred Destroy,
// Instantiate, scene loading), written from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        /// <summary>Root objects of the scene, DontDestroyOnLoad ones included, in creation order.</summary>
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<CoroutineRun> coroutines = new List<CoroutineRun>();
        static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object target, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>While above zero (a scene or a clone being built), no messages are sent.</summary>
        static int suspended;
        internal static int frame;
        internal static double time, realtime;
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1;
        static int pendingScene = -1;

        sealed class CoroutineRun
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public Coroutine handle;
            public bool done;
            public object waitFor;
            public int frame;
            public double until;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>();
            foreach (GameObject root in roots.ToArray())
            {
                stack.Push(root.transform);
                while (stack.Count > 0)
                {
                    Transform t = stack.Pop();
                    yield return t.gameObject;
                    for (int i = t.children.Count - 1; i >= 0; i--)
                    {
                        stack.Push(t.children[i]);
                    }
                }
            }
        }

        internal static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            suspended = 0;
            frame = 0;
            time = realtime = 0;
            activeScene = pendingScene = -1;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                    null, parameters, null);
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type[] parameters = Array.ConvertAll(args, a => a.GetType());
            MethodInfo method = FindMethod(behaviour.GetType(), message, parameters);
            if (method != null)
            {
                Call(() => method.Invoke(behaviour, args));
            }
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in the engine.</summary>
        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
                if (suspended == 0 && component.gameObject.activeNotified)
                {
                    Wake(behaviour);
                }
            }
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabledFlag && !behaviour.enabledNotified && behaviour.gameObject.activeNotified && !behaviour.destroyed)
            {
                behaviour.enabledNotified = true;
                Send(behaviour, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.enabledNotified)
            {
                behaviour.enabledNotified = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable where an object's activeInHierarchy changed.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (suspended > 0)
            {
                return;
            }
            bool active = go.activeInHierarchy && go.InScene && !go.destroyed;
            if (active != go.activeNotified)
            {
                go.activeNotified = active;
                foreach (Component component in go.components.ToArray())
                {
                    if (!(component is MonoBehaviour behaviour) || component.destroyed)
                    {
                        continue;
                    }
                    if (!active)
                    {
                        Disable(behaviour);
                        StopCoroutines(behaviour);
                    }
                    else if (go.activeNotified)
                    {
                        Wake(behaviour);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshActivation(child.gameObject);
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken || !behaviour.gameObject.activeNotified)
            {
                return;
            }
            if (behaviour.enabledFlag)
            {
                Wake(behaviour);
            }
            else
            {
                Disable(behaviour);
            }
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.destroyed && behaviour.awoken && behaviour.gameObject.activeNotified)
                {
                    Send(behaviour, message, args);
                }
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeNotified)
            {
                Application.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!",
                                "", LogType.Error);
                return null;
            }
            var run = new CoroutineRun { owner = owner, routine = routine, handle = new Coroutine() };
            coroutines.Add(run);
            Resume(run);
            return run.handle;
        }

        static void Resume(CoroutineRun run)
        {
            bool more = false;
            Call(() => more = run.routine.MoveNext());
            if (!more)
            {
                Stop(run);
                return;
            }
            run.waitFor = run.routine.Current;
            run.frame = frame;
            if (run.waitFor is WaitForSeconds seconds)
            {
                run.until = time + seconds.seconds;
            }
            else if (run.waitFor is WaitForSecondsRealtime realSeconds)
            {
                run.until = realtime + realSeconds.seconds;
            }
        }

        static void Stop(CoroutineRun run)
        {
            run.done = true;
            coroutines.Remove(run);
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (CoroutineRun run in coroutines.ToArray())
            {
                if (run.owner == (object)owner)
                {
                    Stop(run);
                }
            }
        }

        /// <summary>
        /// Any other yielded value, including a Coroutine or an IEnumerator, resumes on the next
        /// frame. Unity instead waits for a yielded Coroutine to finish and runs a yielded
        /// IEnumerator as a nested coroutine.
        /// </summary>
        static bool IsDue(CoroutineRun run) => run.waitFor switch
        {
            WaitForSeconds _ => time >= run.until,
            WaitForSecondsRealtime _ => realtime >= run.until,
            WaitForEndOfFrame _ => false,
            _ => run.frame < frame,
        };

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (CoroutineRun run in coroutines.ToArray())
            {
                if (run.done)
                {
                    continue;
                }
                if (run.owner.destroyed || !run.owner.gameObject.activeNotified)
                {
                    Stop(run);
                }
                else if (endOfFrame ? run.waitFor is WaitForEndOfFrame : IsDue(run))
                {
                    Resume(run);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, time + delay));
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (call.owner.destroyed)
                {
                    invokes.Remove(call);
                }
                else if (time >= call.at)
                {
                    invokes.Remove(call);
                    MethodInfo method = FindMethod(call.owner.GetType(), call.method, Type.EmptyTypes);
                    if (method == null)
                    {
                        Application.Log("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.",
                                        "", LogType.Error);
                    }
                    else
                    {
                        Call(() => method.Invoke(call.owner, null));
                    }
                }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object target, float delay)
        {
            if (!ReferenceEquals(target, null))
            {
                destroys.Add((target, time + delay));
            }
        }

        static void RunDestroys()
        {
            foreach (var pending in destroys.ToArray())
            {
                if (time >= pending.at)
                {
                    destroys.Remove(pending);
                    DestroyNow(pending.target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            // A Transform target matches none of the branches below and is left as it is without
            // any log, whereas Unity logs an error that a Transform component can't be destroyed.
            if (target is GameObject go)
            {
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                else
                {
                    roots.Remove(go);
                }
                DestroyTree(go);
            }
            else if (target is Component component && !(component is Transform))
            {
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour.awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }
                component.destroyed = true;
            }
            else if (!(target is Component))
            {
                target.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                }
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            go.activeNotified = false;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            go.destroyed = true;
        }

        // ---- instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? pose) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, throws here, whereas Unity's Instantiate clones any Object.
            if (source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            suspended++;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component component && !(component is Transform))
                    {
                        CopyFields(component, (Component)pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                else
                {
                    clone.transform.position = pose?.position ?? source.transform.position;
                    clone.transform.rotation = pose?.rotation ?? source.transform.rotation;
                }
            }
            finally
            {
                suspended--;
            }
            RefreshActivation(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeSelfFlag = source.activeSelfFlag };
            map[source] = go;
            if (source.transform is RectTransform sourceRect)
            {
                var rect = (RectTransform)go.AddComponent(typeof(RectTransform));
                rect.sizeDelta = sourceRect.sizeDelta;
                rect.anchorMin = sourceRect.anchorMin;
                rect.anchorMax = sourceRect.anchorMax;
            }
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (!(component is Transform) && !component.destroyed)
                {
                    map[component] = go.AddComponent(component.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>
        /// The engine's own components copy all their state; scripts copy their public and
        /// [SerializeField] fields. References inside the cloned hierarchy point at the clones.
        /// </summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), false);
                    if (engine || (serialized && !field.IsInitOnly))
                    {
                        if (TryCopy(field.GetValue(source), field.FieldType, engine, map, out object value))
                        {
                            field.SetValue(target, value);
                        }
                    }
                }
            }
            if (source is Behaviour behaviour)
            {
                ((Behaviour)target).enabledFlag = behaviour.enabledFlag;
            }
        }

        static bool TryCopy(object value, Type type, bool engine, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object obj:
                    copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                    return true;
                case Array array when array.Rank == 1:
                    var newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        TryCopy(array.GetValue(i), type.GetElementType(), engine, map, out object element);
                        newArray.SetValue(element, i);
                    }
                    copy = newArray;
                    return true;
                case IList list when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(type);
                    foreach (object item in list)
                    {
                        TryCopy(item, type.GetGenericArguments()[0], engine, map, out object element);
                        newList.Add(element);
                    }
                    copy = newList;
                    return true;
            }
            // For a script field, a reference type that matches none of the cases above, a
            // [Serializable] class included, is not copied: the clone keeps what its own
            // initialiser set, where Unity would deep-copy it. Inside an array or a List, such an
            // element is shared by reference with the original.
            return engine || type.IsValueType;
        }

        // ---- scenes and frames ----

        internal static void LoadScene(int index)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.dontDestroyOnLoad)
                {
                    DestroyNow(root);
                }
            }
            Sweep();
            activeScene = index;
            suspended++;
            try
            {
                scenes[index].build();
            }
            finally
            {
                suspended--;
            }
            foreach (GameObject root in roots.ToArray())
            {
                RefreshActivation(root);
            }
        }

        internal static void RequestScene(int index)
        {
            // An unknown build index throws here, and so does an unknown name, since FindIndex
            // gives -1 for it; Unity logs an error that the scene couldn't be loaded instead.
            if (index < 0 || index >= scenes.Count)
            {
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded.");
            }
            pendingScene = index;
        }

        /// <summary>Prefabs are assets: out of the scene, they get no messages and are not found.</summary>
        internal static void MakePrefab(GameObject go)
        {
            roots.Remove(go);
            go.isPrefab = true;
            foreach (Component component in go.GetComponentsInTree())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Remove(behaviour);
                }
            }
        }

        static IEnumerable<Component> GetComponentsInTree(this GameObject go)
        {
            foreach (Component component in go.components)
            {
                yield return component;
            }
            foreach (Transform child in go.transform.children)
            {
                foreach (Component component in child.gameObject.GetComponentsInTree())
                {
                    yield return component;
                }
            }
        }

        static void Sweep()
        {
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
            destroys.RemoveAll(d => d.target.destroyed);
        }

        /// <summary>
        /// One frame: Start of new behaviours, Update, coroutines waiting on null or time, due
        /// Invokes, WaitForEndOfFrame coroutines, deferred destroys, then a pending scene load.
        /// </summary>
        internal static void Step(float step)
        {
            frame++;
            Time.deltaTime = step * Time.timeScale;
            time += Time.deltaTime;
            realtime += step;

            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && Runs(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            ResumeCoroutines(false);
            RunInvokes();
            ResumeCoroutines(true);
            RunDestroys();
            if (frame % 600 == 0)
            {
                Sweep();
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
            }
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour behaviour) =>
            !behaviour.destroyed && behaviour.awoken && behaviour.enabledFlag && behaviour.gameObject.activeNotified;
    }

    /// <summary>
    /// What the engine's host does (here the console player and the tests): registers and loads
    /// scenes, sets the screen, pointer, keys and network, runs frames, sends pause and quit.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameStep = 1f / 60f;

        /// <summary>A new run of the app: no objects, time zero, PlayerPrefs read from dataPath.</summary>
        public static void Start(string dataPath, int width = 1080, int height = 1920)
        {
            foreach (GameObject root in Runtime.roots.ToArray())
            {
                Runtime.DestroyNow(root);
            }
            Runtime.Reset();
            Time.timeScale = 1;
            Time.deltaTime = 0;
            Input.Reset();
            AudioListener.volume = 1;
            Screen.width = width;
            Screen.height = height;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Load(dataPath);
        }

        /// <summary>Registers the code that builds a scene; its build index is its order here.</summary>
        public static void RegisterScene(string name, Action build) => Runtime.scenes.Add((name, build));

        /// <summary>Loads a scene at once: its objects are all built before any gets Awake.</summary>
        public static void LoadScene(string name) => Runtime.LoadScene(Runtime.scenes.FindIndex(s => s.name == name));

        /// <summary>Takes a built object out of the scene as a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            Runtime.MakePrefab(go);
            return go;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Runtime.Step(FrameStep);
            }
        }

        public static void RunSeconds(float seconds) => Step(Mathf.RoundToInt(seconds / FrameStep));

        /// <summary>The pointer in screen pixels, held or not, from the next frame on.</summary>
        public static void SetPointer(Vector2 screenPosition, bool held)
        {
            Input.position = screenPosition;
            Input.held = held;
        }

        /// <summary>The key reads as pressed down in the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        public static void SetInternet(bool reachable) =>
            Application.internetReachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void SendApplicationPause(bool paused) => Runtime.SendToAll("OnApplicationPause", paused);

        /// <summary>Sends OnApplicationQuit, then the app ends: every object is destroyed.</summary>
        public static void Quit()
        {
            Runtime.SendToAll("OnApplicationQuit");
            foreach (GameObject root in Runtime.roots.ToArray())
            {
                Runtime.DestroyNow(root);
            }
            Runtime.Reset();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Runtime.time;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static Vector2 position;
        internal static bool held, wasHeld;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition => position;
        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2, the right and middle buttons in Unity,
        /// always read as not pressed.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void EndFrame()
        {
            wasHeld = held;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            held = wasHeld = false;
            position = Vector2.zero;
            keysDown.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static string persistentDataPath { get; internal set; } = ".";
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Errors and exceptions in scripts arrive here, as the engine's log does.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The URL is only written to the console; Unity opens it in the system's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.Error.WriteLine("[" + type + "] " + condition + Environment.NewLine + stackTrace);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    /// <summary>Keys and values written through to one text file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Load(string directory)
        {
            values.Clear();
            Directory.CreateDirectory(directory);
            // Unity keeps PlayerPrefs in a platform store, such as the registry on Windows or a
            // plist on macOS, not in a text file under persistentDataPath.
            file = Path.Combine(directory, "PlayerPrefs.txt");
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3)
                {
                    string key = Unescape(parts[1]);
                    values[key] = parts[0] == "int" ? int.Parse(parts[2]) : (object)Unescape(parts[2]);
                }
            }
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in values)
            {
                string kind = pair.Value is int ? "int" : "string";
                lines.Add(kind + "\t" + Escape(pair.Key) + "\t" + Escape(pair.Value.ToString()));
            }
            File.WriteAllLines(file, lines);
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        static string Unescape(string s)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char next = s[++i];
                    result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // SetInt, SetString and DeleteKey each rewrite the whole file at once, whereas Unity
            // keeps changes in memory and writes them on PlayerPrefs.Save or when the application
            // quits.
            Save();
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        /// <summary>
        /// DontDestroyOnLoad roots are included here, while Unity moves them to a separate scene,
        /// so the active scene's root objects leave them out.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Runtime.roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene
        {
            name = Runtime.activeScene >= 0 ? Runtime.scenes[Runtime.activeScene].name : "",
            buildIndex = Runtime.activeScene,
        };

        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Runtime.RequestScene(sceneBuildIndex);

        public static void LoadScene(string sceneName) =>
            Runtime.RequestScene(Runtime.scenes.FindIndex(s => s.name == sceneName));
    }
}
