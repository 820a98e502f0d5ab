// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and ScriptableObject, with only the members the game, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal static int lastInstanceId;
        internal bool destroyed;
        internal int instanceId = --lastInstanceId;

        public virtual string name { get; set; }

        public int GetInstanceID() => instanceId;

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// Clones the object with its children and components; fields that point into the cloned
        /// hierarchy point at the clones afterwards.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original is Component component ? component.gameObject : original as GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(root, null, map);
            copy.transform.position = root.transform.position;
            copy.transform.rotation = root.transform.rotation;
            Engine.Log("spawned " + copy.name);
            foreach (var clone in map.Values.OfType<Component>().ToArray())
                Remap(clone, map);
            if (!Engine.Loading && copy.activeInHierarchy)
                Engine.Awake(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                // Every field, serialized or not, is copied from the source; Unity's Instantiate
                // copies only serialized fields, so private non-serialized state starts fresh in a
                // real clone.
                var clone = (Component)component.MemberwiseClone();
                clone.Reset();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children.ToArray())
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void Remap(Component clone, Dictionary<object, object> map)
        {
            for (var type = clone.GetType(); type != typeof(Object); type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(clone);
                if (value is Array array)
                {
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        if (copy.GetValue(i) is object element && map.TryGetValue(element, out var mapped))
                            copy.SetValue(mapped, i);
                    field.SetValue(clone, copy);
                }
                else if (value is UnityEventBase unityEvent)
                    field.SetValue(clone, unityEvent.Copy(map));
                else if (value is ICollection && value.GetType().IsGenericType)
                    field.SetValue(clone, Activator.CreateInstance(value.GetType(), value));
                else if (value != null && map.TryGetValue(value, out var mapped))
                    field.SetValue(clone, mapped);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            // Serialized events are never null in the engine.
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            if (!Engine.Loading && activeInHierarchy)
                Engine.Awake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Log((value ? "shown " : "hidden ") + name);
            if (value && !Engine.Loading && activeInHierarchy)
                Engine.Awake(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var current = transform; current != null; current = current.parent)
                if (current.gameObject.GetComponent<T>() is T found)
                    return found;
            return default;
        }

        internal virtual void Reset() => (destroyed, instanceId) = (false, --lastInstanceId);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>Keeps the world position and rotation, as the engine does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // Only parent position and rotation are composed, as there is no scale; Unity also
            // applies each parent's scale to the local position.
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    // Only this virtual hook runs; Unity sends OnEnable or OnDisable to a script
                    // whose enabled flag flips on an active object.
                    OnEnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;

        protected virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        internal override void Reset()
        {
            base.Reset();
            awoken = started = false;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity calls Awake and OnEnable on a newly created ScriptableObject; no message is sent
        /// here.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
