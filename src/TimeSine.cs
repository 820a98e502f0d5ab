using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// While enabled, hands a sine of its running time to OnValue every frame.
/// </summary>
public class TimeSine : MonoBehaviour
{
    [SerializeField] private float _speed = 1f;

    public UnityEvent<float> OnValue;

    private float _time;

    public void ResetTimer()
    {
        _time = 0;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        OnValue?.Invoke(Mathf.Sin(_time * _speed));
    }
}
