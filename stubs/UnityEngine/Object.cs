// Stand-in for the Unity engine: objects, GameObjects and components, written from Unity's
// documented behaviour for what the game's scripts, the player and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;

        public static T Instantiate<T>(T original) where T : Object =>
            Runtime.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Runtime.Instantiate(original, null, (position, rotation));

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Runtime.Instantiate(original, parent, null);

        /// <summary>Deferred to the end of the frame (or to t seconds of game time later).</summary>
        public static void Destroy(Object obj, float t = 0) => Runtime.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        /// <summary>The activeInHierarchy last announced to the behaviours (never true for a prefab).</summary>
        internal bool activeNotified;
        internal bool isPrefab;
        internal bool dontDestroyOnLoad;

        /// <summary>
        /// Any string is accepted and stored here, whereas Unity throws a UnityException when the
        /// tag is not defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Runtime.roots.Add(this);
        }

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy =>
            activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            Runtime.RefreshActivation(this);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.gameObject = this;
                    rect.TakeOver(transform);
                    components[components.IndexOf(transform)] = rect;
                    transform = rect;
                }
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Runtime.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>This object first, then its parents.</summary>
        public T GetComponentInParent<T>()
        {
            // Inactive objects on the way up are searched too, while Unity's GetComponentInParent
            // without includeInactive only returns components on active GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>This object first, then its children depth first; active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>The first active scene object with that name; "Parent/Child" matches a path.</summary>
        public static GameObject Find(string name)
        {
            // Trim drops a leading slash, so "/Hand" matches a Hand at any depth here, whereas in
            // Unity a leading slash asks for an object with no parent.
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Runtime.SceneObjects())
            {
                if (go.activeInHierarchy && MatchesPath(go.transform, path))
                {
                    return go;
                }
            }
            return null;
        }

        static bool MatchesPath(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != path[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that was never defined just gives an empty array here; Unity throws a
            // UnityException for it.
            var found = new List<GameObject>();
            foreach (GameObject go in Runtime.SceneObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    if (this is MonoBehaviour behaviour)
                    {
                        Runtime.EnabledChanged(behaviour);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Gets Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationPause and
    /// OnApplicationQuit by name, private methods included.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledNotified;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);

        /// <summary>Calls the named method of this behaviour after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => Runtime.Invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity also sends Awake and OnEnable to a
        /// ScriptableObject made by CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
