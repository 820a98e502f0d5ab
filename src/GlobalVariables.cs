using System;
using System.Collections.Generic;

/// <summary>
/// Named values shared across the game; listeners of a name hear every Set of it on the event bus.
/// </summary>
public static class GlobalVariables
{
    private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

    public static bool TryGet(string name, out object value)
    {
        return _values.TryGetValue(name, out value);
    }

    public static void Set(string name, object value)
    {
        _values[name] = value;
        EventBus<string, object>.Invoke(name, value);
    }

    public static void AddListener(string name, Action<object> listener)
    {
        EventBus<string, object>.AddListener(name, listener);
    }

    public static void RemoveListener(string name, Action<object> listener)
    {
        EventBus<string, object>.RemoveListener(name, listener);
    }
}
