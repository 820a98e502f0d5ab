using System;
using System.Collections.Generic;

/// <summary>
/// Named values shared across the game; listeners of a name hear every Set of it.
/// </summary>
public static class GlobalVariables
{
    private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    private static readonly Dictionary<string, Action<object>> _listeners = new Dictionary<string, Action<object>>();

    public static bool TryGet(string name, out object value)
    {
        return _values.TryGetValue(name, out value);
    }

    public static void Set(string name, object value)
    {
        _values[name] = value;
        if (_listeners.TryGetValue(name, out var listeners))
        {
            listeners?.Invoke(value);
        }
    }

    public static void AddListener(string name, Action<object> listener)
    {
        _listeners.TryGetValue(name, out var current);
        _listeners[name] = current + listener;
    }

    public static void RemoveListener(string name, Action<object> listener)
    {
        if (_listeners.TryGetValue(name, out var current))
        {
            _listeners[name] = current - listener;
        }
    }
}
