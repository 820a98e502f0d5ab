/*
 * Shows a named global variable as text between a prefix and a suffix. Start subscribes to changes
 * and pulls the current value, and OnDestroy unsubscribes. The last value is cached, so setting
 * Prefix or Suffix re-renders the text without reading the variable again.
 */
using TMPro;
using UnityEngine;

public class GlobalVariableCounter : MonoBehaviour
{
    [SerializeField]
    private string _globalVariable;
    
    [SerializeField]
    private TextMeshProUGUI _text;
    
    [SerializeField]
    private string _prefix;
    
    public string Prefix
    {
        set
        {
            _prefix = value;
            UpdateText();
        }
        get => _prefix;
    }
    
    [SerializeField]
    private string _suffix;
    
    public string Suffix
    {
        set
        {
            _suffix = value;
            UpdateText();
        }
        get => _suffix;
    }

    private object _storedValue;
    
    private void Start()
    {
        GlobalVariables.AddListener(_globalVariable, OnValueChanged);
        Refresh();
    }

    private void OnDestroy()
    {
        GlobalVariables.RemoveListener(_globalVariable, OnValueChanged);
    }

    /// <summary>
    /// Does nothing when the variable is not found, so the text stays as it is.
    /// </summary>
    public void Refresh()
    {
        if (GlobalVariables.TryGet(_globalVariable, out var value))
        {
            OnValueChanged(value);
        }
    }

    private void UpdateText()
    {
        // Until a first value arrives, the text keeps what it had, even if Prefix or Suffix is
        // set.
        if (_storedValue != null )
        {
            _text.text = Prefix + _storedValue + Suffix;
        }
    }

    private void OnValueChanged(object value)
    {
        _storedValue = value;
        UpdateText();
    }
}
