// Stand-in for the Unity engine, written for this project's scripts; not the engine.
// The engine's own part: the frame loop, cloning and destroying, time, input, the log, the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host program calls: a new empty scene, and frames of a given length.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(Object obj, double due)> Pending = new List<(Object, double)>();
        internal static bool QuitCalled;

        /// <summary>
        /// Destroys every object and sets time and input back to their start.
        /// </summary>
        public static void NewScene()
        {
            foreach (var go in Objects.ToList()) Kill(go);
            Pending.Clear();
            Physics2D.Touching.Clear();
            Input.Clear();
            Time.Now = 0;
            Time.deltaTime = 0;
            SceneManager.Loading = null;
            QuitCalled = false;
        }

        /// <summary>
        /// One frame: time, Start, the physics step, Update, LateUpdate, then the due destroys and
        /// scene loads.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.Now += deltaTime;
            // Scripts made during the frame are not started yet, so one list serves every pass.
            var scripts = Scripts();
            foreach (var m in scripts)
            {
                if (m.Started || !Runs(m)) continue;
                m.Started = true;
                m.Send("Start");
            }
            Physics2D.Step();
            foreach (var m in scripts) if (m.Started && Runs(m)) m.Send("Update");
            foreach (var m in scripts) if (m.Started && Runs(m)) m.Send("LateUpdate");
            foreach (var p in Pending.Where(p => p.due <= Time.Now + 1e-6).ToList())
            {
                Pending.Remove(p);
                DestroyNow(p.obj);
            }
            if (SceneManager.Loading != null)
            {
                foreach (var go in Objects.ToList()) DestroyNow(go);
                SceneManager.Active = SceneManager.Loading;
                SceneManager.Loading = null;
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Frames for a span of time; none after the frame in which Application.Quit() was called.
        /// </summary>
        public static void Run(float seconds, float deltaTime)
        {
            for (var i = (int)Math.Round(seconds / deltaTime); i > 0 && !QuitCalled; i--) Frame(deltaTime);
        }

        static List<MonoBehaviour> Scripts() => Objects.SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList();

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.Awoken && m.enabled && m.gameObject.activeInHierarchy;

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.Awoken)
            {
                m.Awoken = true;
                m.Send("Awake");
            }
            if (Runs(m)) m.Send("OnEnable");
        }

        /// <summary>
        /// The object has become active or inactive in the hierarchy, and with it its active children.
        /// </summary>
        internal static void Activation(GameObject go, bool active)
        {
            foreach (var m in go.Components.OfType<MonoBehaviour>().ToList())
            {
                if (active) Wake(m);
                else if (m.Awoken && m.enabled) m.Send("OnDisable");
            }
            foreach (var child in go.transform.Children.ToList())
            {
                if (child.gameObject.activeSelf) Activation(child.gameObject, active);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Activation(go, false);
                go.transform.parent?.Children.Remove(go.transform);
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m && Runs(m)) m.Send("OnDisable");
                c.gameObject.Components.Remove(c);
                c.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            Objects.Remove(go);
            foreach (var c in go.Components) c.destroyed = true;
            foreach (var child in go.transform.Children.ToList()) Kill(child.gameObject);
        }

        /// <summary>
        /// Copies the object with its children and components, their public fields included; a
        /// reference into the original's hierarchy points at the copy's counterpart.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            root.transform.parent = parent;
            root.transform.position = position;
            root.transform.rotation = rotation;
            root.SetActive(original.activeSelf);
            return root;
        }

        static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy's root stays inactive until it is complete, so no message comes early.
            var to = new GameObject(from.name) { layer = from.layer, activeSelf = parent != null && from.activeSelf };
            to.transform.parent = parent;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (var c in from.Components)
            {
                if (!(c is Transform)) map[c] = to.Add(c.GetType());
            }
            foreach (var child in from.transform.Children) CloneTree(child.gameObject, to.transform, map);
            return to;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                field.SetValue(to, Remap(field.GetValue(from), map));
            }
            if (from is Behaviour b) ((Behaviour)to).Enabled = b.Enabled;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var items = (Array)array.Clone();
                    for (var i = 0; i < items.Length; i++) items.SetValue(Remap(array.GetValue(i), map), i);
                    return items;
                case IList list when value.GetType().IsGenericType:
                    var copies = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copies.Add(Remap(item, map));
                    return copies;
                default:
                    return value;
            }
        }
    }

    public static class Time
    {
        internal static double Now;

        public static float time => (float)Now;

        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Space = 32,
        Caret = 94,
        Mouse0 = 323
    }

    /// <summary>
    /// Fed by the host with Hold and Release; GetKeyDown is true only in the frame the key went down.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static void Hold(KeyCode key)
        {
            if (Held.Add(key)) Down.Add(key);
        }

        public static void Release(KeyCode key) => Held.Remove(key);

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);

        internal static void EndFrame() => Down.Clear();

        internal static void Clear()
        {
            Held.Clear();
            Down.Clear();
        }
    }

    /// <summary>
    /// One line to standard error for each message.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitCalled = true;
    }

    /// <summary>
    /// Draws nothing: there is no renderer.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type Type;

        public RequireComponent(Type requiredComponent) => Type = requiredComponent;
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Scenes are not written: a loaded scene comes up empty.
    /// </summary>
    public static class SceneManager
    {
        internal static string Loading;
        internal static string Active = "";

        /// <summary>
        /// At the end of the frame every object is destroyed and the named scene becomes the active one.
        /// </summary>
        public static void LoadScene(string sceneName) => Loading = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Active };
    }
}

namespace Unity.Collections
{
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
