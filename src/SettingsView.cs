/*
 * Subclasses UIView with no members, relying entirely on inherited behavior.
 */
using UnityEngine;

public class SettingsView : UIView
{
}
