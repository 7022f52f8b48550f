// Stand-in for the Unity engine (UnityEngine): the members the plug-in calls, with no rendering.
// Its engine part runs the behaviours: Awake on AddComponent, Start before the first Update,
// Update every frame and OnDestroy on Destroy. Engine.RunFrame is the host's hook to run a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        private bool _destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y) =>
            (x is null || x._destroyed) && (y is null || y._destroyed) || ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            // The copy keeps the original's name, while Unity appends "(Clone)", so
            // GameObject.Find can return either object. Cloned behaviours also get no Awake and
            // never join the frame loop, unlike in Unity.
            var copy = new GameObject(original.name);
            copy.components.Clear();
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is Transform t)
                {
                    copy.transform = t;
                    t.children = new List<Transform>();
                    t.parent = null;
                }
            }
            foreach (var child in original.transform.children)
                Instantiate(child.gameObject, copy.transform, worldPositionStays);
            copy.transform.SetParent(parent, worldPositionStays);
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here: the object is detached from its parent and OnDestroy
        /// is called before returning. Unity defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                GameObject.live.Remove(go);
                go.transform.SetParent(null, false);
                foreach (var child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
                foreach (var component in go.components.ToArray())
                    Destroy(component);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour)
                    Engine.Call(behaviour, "OnDestroy");
            }
            // As in the engine, the object still compares equal to itself during OnDestroy.
            obj._destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            live.Add(this);
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? AddComponent<RectTransform>() : AddComponent<Transform>();
            foreach (var type in components)
                if (type != typeof(RectTransform))
                    AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes. No OnEnable or OnDisable is called, and RunFrame still updates
        /// behaviours on inactive objects, which Unity skips.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                // Awake runs here even on an inactive object, whereas Unity waits until the object
                // becomes active.
                Engine.Call(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            // Inactive children are searched too, unlike Unity's default GetComponentInChildren,
            // which skips them.
            foreach (var child in transform.children)
                if (found == null)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>The first live, active object of that name, as the engine's GameObject.Find.</summary>
        public static GameObject Find(string name) => live.Find(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 position;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored, and position is a plain value that is not computed
            // from the parent as it is in Unity.
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta, offsetMin, offsetMax;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Point, Bilinear }

    public class Texture2D : Object
    {
        public FilterMode filterMode;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public void SetPixels32(Color32[] colors) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    /// <summary>The engine's player loop, which the host drives.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        /// <summary>Runs one frame: the clock moves on, then each live behaviour starts once and updates.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            behaviours.RemoveAll(b => b == null);
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour == null || !behaviour.enabled) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
        }

        internal static void Call(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, null);
        }
    }
}
