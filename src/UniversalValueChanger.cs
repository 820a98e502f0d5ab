using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Eases a value to a target over a fixed time, handing every step to OnValueChanged.
/// </summary>
public class UniversalValueChanger : MonoBehaviour
{
    [SerializeField] private float _value;

    public UnityEvent<float> OnValueChanged;

    private Coroutine _lerp;

    public void Lerp1S(float target) => LerpTo(target, 1f);

    public void Lerp3S(float target) => LerpTo(target, 3f);

    private void LerpTo(float target, float duration)
    {
        // A new target replaces the one still being eased to, starting from the current value.
        if (_lerp != null)
            StopCoroutine(_lerp);

        _lerp = StartCoroutine(Lerping(_value, target, duration));
    }

    private IEnumerator Lerping(float from, float target, float duration)
    {
        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            _value = Mathf.Lerp(from, target, i / duration);
            OnValueChanged?.Invoke(_value);
            yield return null;
        }

        _value = target;
        OnValueChanged?.Invoke(_value);
        _lerp = null;
    }
}
