using UnityEngine;

/// <summary>
/// A scene-wide component reachable through Singleton&lt;T&gt;.Instance once it has woken up.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
