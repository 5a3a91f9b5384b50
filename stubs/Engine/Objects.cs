// Stand-in for the Unity engine: its object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform) and the script attributes, with only the members that
// the game's scripts, the Player and the tests call. It is not the engine: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;
        public static implicit operator bool(Object obj) => !IsNull(obj);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Carried out at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) => EngineLoop.destroys.Add((GameObject)obj);
        /// <summary>
        /// Both this and Destroy cast to GameObject, so passing a component throws
        /// InvalidCastException, whereas Unity destroys components too.
        /// </summary>
        public static void DestroyObject(Object obj) => Destroy(obj);
        /// <summary>
        /// Does nothing, unlike Unity, which marks the object to survive loading a new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        /// <summary>
        /// Only GameObjects can be copied here (a component throws on the cast), worldPositionStays
        /// is ignored, and the copy keeps the original's name where Unity appends "(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copy = ((GameObject)(Object)original).Copy(parent);
            copy.Refresh();
            return (T)(Object)copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineLoop.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.components.Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            transform.gameObject = this;
            EngineLoop.objects.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// Matches the whole name only; Unity also takes a path with slashes and walks down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour)
            {
                EngineLoop.behaviours.Add(behaviour);
                behaviour.Refresh();
            }
            return component;
        }

        Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>The components of this object and of its active descendants, this object's first.</summary>
        IEnumerable<Component> ActiveTree() => !activeInHierarchy ? Enumerable.Empty<Component>()
            : components.Concat(transform.children.SelectMany(child => child.gameObject.ActiveTree()));
        public T[] GetComponentsInChildren<T>() => ActiveTree().OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => ActiveTree().OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        /// <summary>Runs Awake, OnEnable and OnDisable wherever the active state changed below.</summary>
        internal void Refresh()
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList()) behaviour.Refresh();
            foreach (var child in transform.children.ToList()) child.gameObject.Refresh();
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = (GameObject)MemberwiseClone();
            copy.components = components.Select(c => c.Copy(copy)).ToList();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            EngineLoop.objects.Add(copy);
            foreach (var child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Kill()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.Kill();
            destroyed = true;
            foreach (var component in components)
            {
                if (component is Behaviour behaviour)
                {
                    behaviour.Refresh();
                    if (behaviour.awoken) behaviour.Send("OnDestroy");
                    EngineLoop.behaviours.Remove(behaviour);
                    EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.target, behaviour));
                }
                component.destroyed = true;
            }
            transform.parent = null;
            EngineLoop.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(gameObject.GetComponentsInChildren<T>());
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var component = t.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        internal Component Copy(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is UI.Button button) button.onClick = new Events.UnityEvent();
            if (copy is Behaviour behaviour)
            {
                behaviour.awoken = behaviour.live = behaviour.started = false;
                EngineLoop.behaviours.Add(behaviour);
            }
            return copy;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, live, started;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public bool enabled
        {
            get => isEnabled;
            set { isEnabled = value; Refresh(); }
        }

        internal void Refresh()
        {
            bool active = gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (live == (active && isEnabled)) return;
            live = !live;
            Send(live ? "OnEnable" : "OnDisable");
        }

        /// <summary>Calls the script's method of that name, private ones too, as Unity's messages do.</summary>
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            EngineLoop.Run(() => method?.Invoke(this, args));
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = EngineLoop.time + time, repeat = repeatRate });
        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.target == this);

        /// <summary>Runs to the first yield at once; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing, where Unity returns a Coroutine handle that StopCoroutine can take.
            if (EngineLoop.Step(routine)) EngineLoop.coroutines.Add((this, routine));
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Starts as an all-zero quaternion, where a Unity Transform starts at the identity
        /// rotation (w = 1).
        /// </summary>
        public Quaternion localRotation;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Only relinks the child lists and leaves the local position, scale and rotation
                // as they were, where Unity's parent setter changes them to keep the world
                // placement.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        /// <summary>The size the scene gives it; the rect is centred on the pivot.</summary>
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
