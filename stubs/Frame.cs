// Stand-in for the engine's player loop: the frame call (Engine.Step), lifecycle messages, coroutines,
// Time, Input, trigger contacts, end-of-frame destroys, scene loading and the printed output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host (the example, the tests) calls: Load builds a scene, Step runs one frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly HashSet<(Collider, Collider)> Contacts = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static double _time;

        internal static bool Loading { get; private set; }

        /// <summary>Runs the builder, then wakes every active object, as a scene load does.</summary>
        public static void Load(Action build)
        {
            Loading = true;
            try { build(); }
            finally { Loading = false; }
            foreach (var obj in Objects.ToArray())
                Awake(obj);
        }

        public static void Step(float deltaTime = 1f / 60)
        {
            Time.frameCount++;
            _time += deltaTime;
            Time.time = (float)_time;
            Time.deltaTime = deltaTime;

            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            TriggerContacts();
            foreach (var behaviour in Behaviours().Where(b => b.started))
                if (behaviour.isActiveAndEnabled)
                    Send(behaviour, "Update");
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.done || !coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                    Coroutines.Remove(coroutine);
                else if (coroutine.frame != Time.frameCount)
                    Advance(coroutine);
            }
            Input.EndFrame();
            foreach (var obj in PendingDestroy.ToArray())
                DestroyNow(obj);
            PendingDestroy.Clear();
        }

        /// <summary>Empties the world: every object destroyed, time, input and contacts back to zero.</summary>
        public static void Reset()
        {
            foreach (var obj in Objects.ToArray())
                DestroyNow(obj);
            Objects.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            Contacts.Clear();
            Input.Clear();
            _time = Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
        }

        /// <summary>Prints what a player would see or hear, with the game time; silent while a scene is built.</summary>
        public static void Log(string line)
        {
            if (Time.frameCount > 0)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,6:0.00}] {1}", Time.time, line));
        }

        internal static void Awake(GameObject obj)
        {
            // Only Awake is sent here; Unity also sends OnEnable right after each script's Awake
            // and OnDisable on deactivation or destruction, and this engine never sends either.
            if (!obj.activeInHierarchy)
                return;
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (var child in obj.transform.children.ToArray())
                Awake(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (!obj)
                return;
            PendingDestroy.Add(obj);
            Log("destroyed " + obj.name);
        }

        internal static void LoadScene()
        {
            PendingDestroy.AddRange(Objects);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, frame = Time.frameCount };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator runs to its end first, anything
        /// else waits for the next frame.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            coroutine.frame = Time.frameCount;
            while (!coroutine.done && coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                if (!top.MoveNext())
                    coroutine.stack.Pop();
                else if (top.Current is IEnumerator nested)
                    coroutine.stack.Push(nested);
                else
                    return;
            }
            coroutine.done = true;
        }

        private static List<MonoBehaviour> Behaviours() =>
            Objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled).ToList();

        private static void TriggerContacts()
        {
            var colliders = Objects.ToArray().SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.isActiveAndEnabled).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                var a = colliders[i];
                var b = colliders[j];
                // Any two enabled sphere colliders whose spheres overlap get OnTriggerEnter here,
                // with no trigger flag or Rigidbody checked and no exit or stay message, whereas
                // Unity requires a trigger collider and a Rigidbody on one side.
                if ((a.transform.position - b.transform.position).magnitude > a.radius + b.radius)
                    continue;
                touching.Add((a, b));
                if (Contacts.Contains((a, b)))
                    continue;
                foreach (var script in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    Send(script, "OnTriggerEnter", b);
                foreach (var script in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    Send(script, "OnTriggerEnter", a);
            }
            Contacts.Clear();
            Contacts.UnionWith(touching);
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray())
                    DestroyNow(component);
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                Objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                    Send(behaviour, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>Calls a message method of any visibility declared on the script or its bases.</summary>
        private static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                Messages[key] = method;
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Escape
    }

    /// <summary>The host presses and releases keys; a key is down only in the first frame after its press.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool anyKey => Held.Count > 0;
        /// <summary>There is no mouse: it never moves.</summary>
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static void Press(KeyCode key)
        {
            if (Held.Add(key))
                Down.Add(key);
        }

        public static void Release(KeyCode key) => Held.Remove(key);

        internal static void EndFrame() => Down.Clear();

        internal static void Clear()
        {
            Held.Clear();
            Down.Clear();
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal int frame;
        internal bool done;
    }

    /// <summary>Waits until the given seconds have passed since it was first yielded.</summary>
    public class WaitForSeconds : IEnumerator
    {
        private readonly float _seconds;
        private float _end = -1;

        public WaitForSeconds(float seconds) => _seconds = seconds;

        public object Current => null;

        /// <summary>
        /// The end time is fixed at the first MoveNext and Reset does nothing, so a reused instance
        /// ends at once after its first wait, whereas Unity's WaitForSeconds can be yielded again
        /// and waits its full time each time.
        /// </summary>
        public bool MoveNext()
        {
            if (_end < 0)
                _end = Time.time + _seconds;
            return Time.time < _end;
        }

        public void Reset() { }
    }

    public class WaitUntil : IEnumerator
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public object Current => null;
        public bool MoveNext() => !_predicate();
        public void Reset() { }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed folder under the system temp path; Unity's is a per-platform folder named after
        /// the company and product.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Path.GetTempPath(), "sphere-game");
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Prints the scene's name; every object of the current scene goes at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Log("scene " + sceneName);
            // Unlike Unity, nothing is loaded in place of the destroyed objects: only those
            // present at this call are queued, and the host must build the next scene itself.
            Engine.LoadScene();
        }
    }
}
