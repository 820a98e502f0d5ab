// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T0> with runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy whose listeners on mapped objects call the objects they map to.</summary>
        internal UnityEventBase Copy(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            // Runtime listeners are carried into the copy here, retargeted to the clones; Unity's
            // Instantiate keeps only persistent, serialized listeners, so a real clone has none
            // added by AddListener.
            copy.listeners = listeners.Select(listener => listener.Target != null && map.TryGetValue(listener.Target, out var target)
                ? Delegate.CreateDelegate(listener.GetType(), target, listener.Method)
                : listener).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
                listener(arg0);
        }
    }
}
