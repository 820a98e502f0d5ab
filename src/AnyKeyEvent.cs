/*
 * Raises OnPressed on every frame in which any key or mouse button is held.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnyKeyEvent : MonoBehaviour
{
    public UnityEvent OnPressed;
    
    private void Update()
    {
        if (Input.anyKey)
            OnPressed?.Invoke();
    }
}
