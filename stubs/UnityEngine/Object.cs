// Stand-in for the Unity engine, written for this project's scripts; not the engine.
// Objects, game objects, components and their messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>
        /// A destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static GameObject Instantiate(GameObject original) =>
            Engine.Clone(original, null, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Engine.Clone(original, parent, position, rotation);

        /// <summary>
        /// Takes effect at the end of the frame in which the delay runs out.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj != null) Engine.Pending.Add((obj, Time.Now + t));
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        /// <summary>
        /// A plain field that keeps any value, whereas Unity's layer setter accepts only 0 to 31
        /// and logs an error otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var before = activeInHierarchy;
            activeSelf = value;
            if (before != activeInHierarchy) Engine.Activation(this, !before);
        }

        /// <summary>
        /// Adds the concrete components named by [RequireComponent] first, when missing.
        /// </summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!r.Type.IsAbstract && GetComponent(r.Type) == null) AddComponent(r.Type);
            }
            var component = Add(type);
            if (component is MonoBehaviour m && activeInHierarchy) Engine.Wake(m);
            return component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// This object's and its descendants', depth first; inactive ones only when asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.Components.OfType<T>());
            foreach (var child in go.transform.Children) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// Walks up through the parents whether they are active or not. By default, Unity's
        /// GetComponentInParent skips components on inactive objects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public Component GetComponentInParent(Type type) => gameObject.GetComponentInParent(type);
    }

    public class Behaviour : Component
    {
        internal bool Enabled = true;

        /// <summary>
        /// Sends OnEnable or OnDisable to a script whose object is active.
        /// </summary>
        public bool enabled
        {
            get => Enabled;
            set
            {
                if (Enabled == value) return;
                Enabled = value;
                if (this is MonoBehaviour m && m.Awoken && gameObject.activeInHierarchy) m.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    /// <summary>
    /// A script: the engine finds its messages (Awake, OnEnable, Start, Update, ...) by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool Awoken;
        internal bool Started;

        /// <summary>
        /// Calls the message if the script has it; an exception is logged, as the engine does, and
        /// the frame goes on.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                Messages[key] = method = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            if (method == null) return;
            try
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    /// <summary>
    /// Position and rotation, relative to the parent; no scale.
    /// </summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        internal Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null ? value : _parent.rotation.Inverse * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : _parent.rotation.Inverse * value;
        }

        /// <summary>
        /// Setting it turns the object about z only, as in a 2D scene.
        /// </summary>
        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.AngleAxis((float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI), Vector3.forward);
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position;
                var r = rotation;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public int childCount => Children.Count;

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }
}
