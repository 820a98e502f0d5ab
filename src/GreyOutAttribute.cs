using UnityEngine;

/// <summary>
/// Shows a serialized field read-only in the inspector; no behaviour at runtime.
/// </summary>
public class GreyOutAttribute : PropertyAttribute
{
}
