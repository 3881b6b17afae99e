// Stand-in for the Unity engine: objects, components and the scene's hierarchy, in plain C#.
// It has only the members that the game's scripts call, plus the few a host needs, marked so.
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

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        // Destroy takes the object out of the scene at once here, as DestroyImmediate does.
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj) => ((GameObject)obj).Remove();

        public static void DontDestroyOnLoad(Object target) => ((target as GameObject) ?? ((Component)target).gameObject).keep = true;

        public static Object Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy(null);
            copy.transform.position = position;
            copy.Wake();
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, inScene;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Host's side: an object under parent, or a root of the scene; a prefab is kept out of it.
        public GameObject(string name, Transform parent = null, bool inScene = true)
        {
            this.name = name;
            this.inScene = parent == null ? inScene : parent.gameObject.inScene;
            transform = new Transform { gameObject = this, parent = parent };
            components.Add(transform);
            if (parent != null)
            {
                parent.children.Add(transform);
            }
            else if (inScene)
            {
                EngineHost.roots.Add(this);
            }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Host's side, as a scene adds components; a behaviour wakes as soon as it is active in the scene.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineHost.Add(behaviour);
            }
            Wake();
            return component;
        }

        // Awake for every behaviour not yet awake, once the object is active in the scene.
        internal void Wake()
        {
            if (this == null || !inScene || !activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                if (this == null)
                {
                    return;
                }
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name, parent) { tag = tag, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                Component clone = component.Clone(copy);
                copy.components.Add(clone);
                if (clone is MonoBehaviour behaviour)
                {
                    EngineHost.Add(behaviour);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        internal void Remove()
        {
            if (transform.parent != null)
            {
                transform.parent.children.Remove(transform);
            }
            EngineHost.roots.Remove(this);
            MarkDestroyed();
        }

        void MarkDestroyed()
        {
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            transform.children.ForEach(c => c.gameObject.MarkDestroyed());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone(GameObject owner)
        {
            Component clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            if (clone is MonoBehaviour behaviour)
            {
                behaviour.awoken = behaviour.started = false;
            }
            return clone;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        // Parents are only moved, never scaled or turned, in the scenes here.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // A path of names; a leading '/' starts from the scene's root objects. Inactive ones are found too.
        public Transform Find(string path)
        {
            IEnumerable<Transform> level = children;
            if (path.StartsWith("/"))
            {
                level = EngineHost.roots.Select(g => g.transform);
                path = path.Substring(1);
            }
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                found = level.FirstOrDefault(t => t.name == part);
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found;
        }

        public Transform FindChild(string path) => Find(path);
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;
        internal bool awoken, started;

        // The coroutine runs at once up to its first yield, then resumes one frame after each.
        public void StartCoroutine(IEnumerator routine) => EngineHost.Run(this, routine);

        public void StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public void StartCoroutine(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, Members);
            StartCoroutine((IEnumerator)method.Invoke(this, value == null ? null : new[] { value }));
        }

        internal void Call(string message) => GetType().GetMethod(message, Members, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
