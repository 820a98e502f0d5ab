/*
 * Keeps one static delegate per key for each closed generic type, so different type pairs never
 * share listeners. Adding combines delegates, removing subtracts them, and invoking calls them in
 * the order they were added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static listeners per event type; each closed generic type is its own bus.
/// </summary>
public class EventBus<TType, TData>
{
    private static readonly Dictionary<TType, Action<TData>> _listeners = new Dictionary<TType, Action<TData>>();

    public static void AddListener(TType type, Action<TData> listener)
    {
        _listeners.TryGetValue(type, out var current);
        // Combining with a missing, null delegate just yields the listener, so the first one needs
        // no special case.
        _listeners[type] = current + listener;
    }

    public static void RemoveListener(TType type, Action<TData> listener)
    {
        if (_listeners.TryGetValue(type, out var current))
        {
            _listeners[type] = current - listener;
        }
    }

    public static void Invoke(TType type, TData data)
    {
        if (_listeners.TryGetValue(type, out var listeners))
        {
            // After the last listener is removed, the stored delegate is null, so the ?. skips the
            // call.
            listeners?.Invoke(data);
        }
    }
}
